/*
 * Word-building question: a character set, minimum and maximum word lengths, an int mustGuess and
 * accepted rightWords.
 */
namespace Sysavan.Domain.Games.Questions
{
    public class MakeWordQuestion : Question
    {
        public char[] characters { get; set; }
        public int maximumWordLength { get; set; }
        public int minimumWordLength { get; set; }
        public int mustGuess { get; set; }
        public string[] rightWords { get; set; }
    }
}
