/*
 * User ranking is viewed by score, level or donations.
 */
namespace Sysavan.Presentation.HomePage.Dialogs
{
  public enum UserRankViewMode
  {
    Score,
    Level,
    Donate
  }
}
