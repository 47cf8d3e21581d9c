/*
 * UsersApi.Search serializes this as its request body, and every bound and userId is nullable, so
 * unset ones stay null.
 */
namespace Sysavan.WebApi.Models.Users
{
    public class UsersSearchApiInput
    {
        public string displayName { get; set; }
        public int? minLevel { get; set; }
        public int? minScore { get; set; }
        public int? maxLevel { get; set; }
        public int? maxScore { get; set; }
        public long? userId { get; set; }
    }
}
