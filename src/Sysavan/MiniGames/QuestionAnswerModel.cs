/*
 * An empty base type for answer payloads such as ThreeAddends.AnswerModel.
 */
namespace Sysavan.MiniGames
{
    public class QuestionAnswerModel
    {
    }
}
