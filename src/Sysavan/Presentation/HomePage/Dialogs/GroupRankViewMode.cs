/*
 * Group ranking is viewed by score or by wins.
 */
namespace Sysavan.Presentation.HomePage.Dialogs
{
  public enum GroupRankViewMode
  {
    Score,
    Win
  }
}
