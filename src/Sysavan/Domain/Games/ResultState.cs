/*
 * Game result states, where Playing = 0 is the default.
 */
namespace Sysavan.Domain.Games
{
    public enum ResultState
    {
        Playing,
        Won,
        Lost,
        Tied,
        /// <summary>
        /// Tie is an alias with the same value, 3, as Tied.
        /// </summary>
        Tie = Tied
    }
}
