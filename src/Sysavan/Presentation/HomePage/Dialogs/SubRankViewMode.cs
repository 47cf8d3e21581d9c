/*
 * Rank sub-view showing top users or nearby users.
 */
namespace Sysavan.Presentation.HomePage.Dialogs
{
  public enum SubRankViewMode
  {
    TopUsers,
    NearbyUsers
  }
}
