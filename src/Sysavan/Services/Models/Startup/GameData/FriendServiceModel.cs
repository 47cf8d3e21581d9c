/*
 * A friend entry: id, display name, avatar parts, level and score.
 */
namespace Sysavan.Services.Models.Startup.GameData
{
    public class FriendServiceModel
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int score { get; set; }
    }
}
