/*
 * Input for submitting a multiple-choice question: question text, four choices, the answer key,
 * its category and an insert date.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.Services.Models.Content
{
    public class AddInformativeGameServiceInput
    {
        public MultipleChoice answerKey { get; set; }
        public Category category { get; set; }
        public string choiceA { get; set; }
        public string choiceB { get; set; }
        public string choiceC { get; set; }
        public string choiceD { get; set; }
        public DateTime insertDate { get; set; }
        public string question { get; set; }
    }
}
