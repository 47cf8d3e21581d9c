/*
 * Answer slots in a turn, where First = 0 matches a zero-based index.
 */
namespace Sysavan.Domain.Enums
{
    public enum TurnAnswerIndex
    {
        /// <summary>
        /// Undefined is -1, so default(TurnAnswerIndex) is First rather than Undefined.
        /// </summary>
        Undefined = -1,
        First,
        Second,
        Third
    }
}
