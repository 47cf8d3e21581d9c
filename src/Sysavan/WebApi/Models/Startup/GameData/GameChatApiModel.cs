/*
 * Chat count for one game, keyed by game id.
 */
namespace Sysavan.WebApi.Models.Startup.GameData
{
    public class GameChatApiModel
    {
        public int count { get; set; }
        public long gameId { get; set; }
    }
}
