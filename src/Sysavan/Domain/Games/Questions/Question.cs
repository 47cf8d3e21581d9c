/*
 * Abstract base for question types, giving each one an integer time.
 */
namespace Sysavan.Domain.Games.Questions
{
    public abstract class Question
    {
        public int time { get; set; }
    }
}
