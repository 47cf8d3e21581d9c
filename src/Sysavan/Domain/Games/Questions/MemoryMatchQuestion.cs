namespace Sysavan.Domain.Games.Questions
{
    /// <summary>
    /// Like MemoryMatrixQuestion, it carries a timeToShow as a float.
    /// </summary>
    public class MemoryMatchQuestion : Question
    {
        /// <summary>
        ///     Special places for special pictures.
        /// </summary>
        public int[] placesPictures { get; set; }

        public float timeToShow { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }
}
