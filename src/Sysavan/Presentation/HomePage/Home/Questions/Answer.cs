/*
 * Result of one question: whether it was answered right, plus its serialized answer data.
 */
namespace Sysavan.Presentation.HomePage.Home.Questions
{
    public class Answer
    {
        public bool rightAnswered { get; set; }
        public string serializedAnswer { get; set; }
    }
}
