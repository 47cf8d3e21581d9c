namespace Sysavan.Domain.Games.Questions
{
    /// <summary>
    /// Has the same answer, placesPictures, x and y members as MaximumQuestion.
    /// </summary>
    public class DissimilarQuestion : Question
    {
        public int answer { get; set; }

        /// <summary>
        ///     Special places for special pictures.
        /// </summary>
        public int[] placesPictures { get; set; }

        public int x { get; set; }
        public int y { get; set; }
    }
}
