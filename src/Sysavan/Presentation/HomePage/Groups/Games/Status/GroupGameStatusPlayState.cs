/*
 * Play shares Start's value 0, so the two names compare equal.
 */
namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
  public enum GroupGameStatusPlayState
  {
    Start,
    Play = Start,
    Resume,
    Disable
  }
}
