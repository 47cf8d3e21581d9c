// Stand-in for the game's server: the Shops controller (soft-currency shop; the hard-currency one is paid through Market).
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Shops;

namespace GameServer
{
    public static class ShopsEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("Shops/GetAll", c => Api.Ok(c.state.ShopFor(c.account)));
            api.Post("Shops/BuyAvatar", BuyAvatar);
            api.Post("Shops/BuyExperienceAccelerator", BuyExperienceAccelerator);
            api.Post("Shops/BuyRenameAbility", BuyRenameAbility);
        }

        static Result BuyAvatar(Call c)
        {
            var me = c.account.details;
            var avatar = c.state.data.shop.softCurrencyShop.avatars?.FirstOrDefault(a => a.id == c.Body<ShopItemApiInput>().shopItemId);
            if (avatar == null)
                return Api.Fail(ApiResultCode.NotFound, "این آیتم در فروشگاه پیدا نشد");
            if (State.PartIds(avatar.avatarPartIds).All(State.PartIds(me.inventoryOfAvatarPartIds).Contains))
                return Api.Fail(ApiResultCode.AlreadyDone, "این آواتار رو قبلا خریدی");
            if (me.level < avatar.requiredLevel)
                return Api.Fail(ApiResultCode.InsufficientLevel, $"برای خرید این آواتار باید سطحت {avatar.requiredLevel} باشه");
            if (me.coins < avatar.requiredCoins)
                return State.Refuse(State.InsufficientCoins);
            me.coins -= avatar.requiredCoins;
            me.inventoryOfAvatarPartIds += "-" + avatar.avatarPartIds;
            return Api.Ok();
        }

        static Result BuyExperienceAccelerator(Call c)
        {
            var me = c.account.details;
            var item = c.state.data.shop.softCurrencyShop.experienceAccelerators?.FirstOrDefault(a => a.id == c.Body<ShopItemApiInput>().shopItemId);
            if (item == null)
                return Api.Fail(ApiResultCode.NotFound, "این آیتم در فروشگاه پیدا نشد");
            if (me.coins < item.requiredCoins)
                return State.Refuse(State.InsufficientCoins);
            me.coins -= item.requiredCoins;
            c.account.experienceAccelerators.Add(item.id);
            return Api.Ok();
        }

        static Result BuyRenameAbility(Call c)
        {
            var me = c.account.details;
            if (me.coins < c.state.data.settings.renameCoins)
                return State.Refuse(State.InsufficientCoins);
            me.coins -= c.state.data.settings.renameCoins;
            me.renameAbilityCount++;
            return Api.Ok();
        }
    }
}
