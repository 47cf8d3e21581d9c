/*
 * Question holding an int array of numbers and one int result.
 */
namespace Sysavan.Domain.Games.Questions
{
    public class TripleAddendsQuestion : Question
    {
        public int[] numbers { get; set; }
        public int result { get; set; }
    }
}
