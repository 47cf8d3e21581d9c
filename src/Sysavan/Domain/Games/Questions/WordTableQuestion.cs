namespace Sysavan.Domain.Games.Questions
{
    /// <summary>
    /// wordsLength is expected to line up entry by entry with rightWords.
    /// </summary>
    public class WordTableQuestion : Question
    {
        public char[] characters { get; set; }
        public string[] rightWords { get; set; }

        /// <summary>
        ///     Length of each of <see cref="rightWords"/>.
        /// </summary>
        public int[] wordsLength { get; set; }
    }
}
