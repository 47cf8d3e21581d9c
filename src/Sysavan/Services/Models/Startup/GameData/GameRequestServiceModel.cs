/*
 * Describes the user behind a friendly game request, as listed in
 * GameDataServiceOutput.friendlyGameRequests.
 */
namespace Sysavan.Services.Models.Startup.GameData
{
    public class GameRequestServiceModel
    {
        public string avatarPartIds { get; set; }

        public string displayName { get; set; }

        public int level { get; set; }

        public int score { get; set; }

        public long userId { get; set; }
    }
}
