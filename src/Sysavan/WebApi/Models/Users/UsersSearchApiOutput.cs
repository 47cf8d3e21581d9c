/*
 * One user in search results, and UsersApi.Search passes an array of these to its callback.
 */
namespace Sysavan.WebApi.Models.Users
{
    public class UsersSearchApiOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int score { get; set; }
    }
}
