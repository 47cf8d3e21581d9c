/*
 * Three stages of a group game: select users, search, active game.
 */
namespace Sysavan.Presentation.HomePage.Groups.Games
{
  public enum GroupGameStatus
  {
    SelectUsers,
    Search,
    ActiveGame
  }
}
