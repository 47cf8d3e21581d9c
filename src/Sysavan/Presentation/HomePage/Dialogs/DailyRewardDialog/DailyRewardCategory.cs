/*
 * Daily reward kinds: coins, energy or both together.
 */
namespace Sysavan.Presentation.HomePage.Dialogs.DailyRewardDialog
{
  public enum DailyRewardCategory
  {
    Coin,
    Energy,
    CoinAndEnergy
  }
}
