/*
 * One user found by a search: id, display name, avatar parts, level and score.
 */
namespace Sysavan.Services.Models.Users
{
    public class UsersSearchServiceOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int score { get; set; }
    }
}
