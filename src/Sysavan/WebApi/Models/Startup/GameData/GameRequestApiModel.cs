/*
 * Game request entry with user id, display name, avatar part ids, level and score.
 */
namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class GameRequestApiModel
    {
        public string avatarpartIds { get; set; }
        public string displayName { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public long userId { get; set; }
    }
}
