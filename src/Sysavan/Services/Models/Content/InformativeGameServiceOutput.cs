/*
 * A submitted multiple-choice question as returned by the service: id, text, four choices, answer
 * key and category, plus its verification state and a reject reason.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.Content
{
    public class InformativeGameServiceOutput
    {
        public MultipleChoice answerKey { get; set; }
        public Category category { get; set; }
        public string choiceA { get; set; }
        public string choiceB { get; set; }
        public string choiceC { get; set; }
        public string choiceD { get; set; }
        public long id { get; set; }
        public string question { get; set; }
        public string rejectReason { get; set; }
        public VerificationState state { get; set; }
    }
}
