/*
 * Player snapshot inside a Game; Game and GameResult identify players by id and compare their
 * points.
 */
namespace Sysavan.Domain.Games
{
    public class GameUser
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int points { get; set; } // Represents new points in real
    }
}
