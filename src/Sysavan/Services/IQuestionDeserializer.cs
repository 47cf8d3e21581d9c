/*
 * Turns a string into one question or an array of questions, given their category.
 */
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;

namespace Sysavan.Services
{
    public interface IQuestionDeserializer
    {
        Question Deserialize(string value, Category category);
        Question[] DeserializeAll(string value, Category category);
    }
}
