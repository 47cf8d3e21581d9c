/*
 * Group game status shows either the current game or history.
 */
namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
  public enum GroupGameStatusViewMode
  {
    CurrentGame,
    History
  }
}
