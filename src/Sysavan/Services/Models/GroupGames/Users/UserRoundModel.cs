/*
 * One user's progress in a round: answered count, star count and a finished flag.
 */
namespace Sysavan.Services.Models.GroupGames.Users
{
    public class UserRoundModel
    {
        public int answeredCount { get; set; }

        public int starCount { get; set; }

        public bool finished { get; set; }

        public long userId { get; set; }
    }
}
