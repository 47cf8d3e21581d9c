/*
 * Same shape as UsersByLevelApiOutput and UsersByScoreApiOutput. UsersApi returns arrays of it
 * from the donate-ordered user requests.
 */
namespace Sysavan.WebApi.Models.Users
{
    public class UsersByDonateApiOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public int rank { get; set; }
        public long userId { get; set; }
        public int donate { get; set; }
    }
}
