/*
 * Reasons for a loss; YourTimesUp shares TimesUp's value 0.
 */
namespace Sysavan.Domain.Games
{
    public enum ResultLostCause
    {
        TimesUp,
        /// <summary>
        /// Being an alias, YourTimesUp compares equal to TimesUp in any comparison.
        /// </summary>
        YourTimesUp = TimesUp,
        LessPoints
    }
}
