/*
 * One answer as JSON text, plus whether it was answered right.
 */
namespace Sysavan.Services.Models.GroupGames
{
    public class GroupGameAnswer
    {
        public string answerJson { get; set; }

        public bool rightAnswered { get; set; }
    }
}
