/*
 * Shop view choices: automatic, or a coins, energies or VIP view.
 */
namespace Sysavan.Presentation.HomePage.Shops
{
    public enum ShopViewType
    {
        Auto,
        Coins,
        Energies,
        Vip
    }
}
