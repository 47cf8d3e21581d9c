/*
 * Answers and games, each given as a JSON string.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class TurnDetailsApiOutput
    {
        public string answersJson { get; set; }
        public string gamesJson { get; set; }
    }
}
