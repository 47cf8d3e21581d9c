/*
 * Pairs a game id with a chat count for that game.
 */
namespace Sysavan.Services.Models.Startup.GameData
{
    public class GameChatServiceModel
    {
        public int count { get; set; }
        public long gameId { get; set; }
    }
}
