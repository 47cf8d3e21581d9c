/*
 * Question with a picture id, a places array, x and y integers and a float timeToShow.
 */
namespace Sysavan.Domain.Games.Questions
{
    public class MemoryMatrixQuestion : Question
    {
        public int picture { get; set; }
        public int[] places { get; set; }
        public float timeToShow { get; set; }
        public int x { get; set; }
        public int y { get; set; }
    }
}
