/*
 * Integer coins, experience and score values; Game keeps one per player.
 */
namespace Sysavan.Domain.Games
{
    public class GameReward
    {
        public int coinsReward { get; set; }
        public int experienceReward { get; set; }
        public int receivedScore { get; set; }
    }
}
