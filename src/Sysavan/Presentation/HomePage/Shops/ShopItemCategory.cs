/*
 * Kinds of shop item: coins, energy, VIP, sticker and fitness-plan packs.
 */
namespace Sysavan.Presentation.HomePage.Shops
{
    public enum ShopItemCategory
    {
        CoinsPack,
        EnergyPack,
        VipPack,
        StickerPack,
        FitnessPlan
    }
}
