/*
 * Three question view modes: answer, view and tutorial.
 */
namespace Sysavan.Presentation.HomePage.Home.Questions
{
  public enum QuestionViewMode
  {
    Answer,
    View,
    Tutorial
  }
}
