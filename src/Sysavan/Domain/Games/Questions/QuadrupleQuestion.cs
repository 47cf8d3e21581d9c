/*
 * Four-choice question whose answerKey, a MultipleChoice from A=0 to D=3, names which of choiceA
 * to choiceD is correct.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Domain.Games.Questions
{
    public class QuadrupleQuestion : Question
    {
        public MultipleChoice answerKey { get; set; }
        public string choiceA { get; set; }
        public string choiceB { get; set; }
        public string choiceC { get; set; }
        public string choiceD { get; set; }
        public string question { get; set; }
        public int id { get; set; }
    }
}
