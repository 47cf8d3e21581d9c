// Stand-in for the game's server: shop, market, ads and account-settings state and their rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Shops;
using static Sysavan.WebApi.Models.Shops.ShopApiOutput.HardCurrencyShopModel;

namespace GameServer
{
    public partial class Data
    {
        public int videoAdCooldownMinutes;
    }

    public partial class Account
    {
        public List<int> experienceAccelerators = new List<int>();
        public HashSet<int> boughtOneTimeOffers = new HashSet<int>();
        public float experienceFactor = 1;
        public DateTime? experienceFactorExpiration;
        public string emailConfirmationCode;
    }

    public class Order
    {
        public long userId;
        public int shopItemId;
        public string sku, developerPayload, purchaseToken;
    }

    public partial class State
    {
        public const string InsufficientCoins = "سکه کافی نداری";
        public List<Order> orders = new List<Order>();

        public static Result Refuse(string message) => Api.Fail(ApiResultCode.GeneralError, message);

        public static string Sku(int shopItemId) => "sysavan_item_" + shopItemId;

        public object HardItem(int id)
        {
            var h = data.shop.hardCurrencyShop;
            return (object)h.coins?.FirstOrDefault(i => i.id == id) ?? (object)h.energies?.FirstOrDefault(i => i.id == id)
                ?? (object)h.vips?.FirstOrDefault(i => i.id == id) ?? (object)h.stickers?.FirstOrDefault(i => i.id == id)
                ?? h.avatars?.FirstOrDefault(i => i.id == id);
        }

        public static bool OneTimeOffer(object item) => item switch
        {
            CoinModel i => i.oneTimeOffer, EnergyModel i => i.oneTimeOffer, VipModel i => i.oneTimeOffer,
            StickerPackModel i => i.oneTimeOffer, AvatarModel i => i.oneTimeOffer, _ => false
        };

        public static List<int> PartIds(string parts) =>
            string.IsNullOrEmpty(parts) ? new List<int>() : parts.Split('-').Select(int.Parse).ToList();

        public bool Owns(Account account, object item) => item switch
        {
            StickerPackModel s => account.details.stickerPacks.Contains(s.packId),
            AvatarModel a => PartIds(a.avatarPartIds).All(PartIds(account.details.inventoryOfAvatarPartIds).Contains),
            _ => OneTimeOffer(item) && account.boughtOneTimeOffers.Contains(ShopItemId(item))
        };

        static int ShopItemId(object item) => item switch
        {
            CoinModel i => i.id, EnergyModel i => i.id, VipModel i => i.id, StickerPackModel i => i.id, AvatarModel i => i.id, _ => 0
        };

        public void Credit(Account account, object item)
        {
            var me = account.details;
            switch (item)
            {
                case CoinModel i: me.coins += i.coins; break;
                case EnergyModel i: me.energies += i.energies; break;
                case VipModel i: me.vipExpirationDate = (me.vipExpirationDate > Now ? me.vipExpirationDate.Value : Now).AddDays(i.numberOfDays); break;
                case StickerPackModel i: me.stickerPacks.Add(i.packId); break;
                case AvatarModel i: me.inventoryOfAvatarPartIds += "-" + i.avatarPartIds; break;
            }
            if (OneTimeOffer(item)) account.boughtOneTimeOffers.Add(ShopItemId(item));
        }

        public ShopApiOutput ShopFor(Account account)
        {
            var shop = Api.json.Deserialize<ShopApiOutput>(Api.json.Serialize(data.shop));
            var h = shop.hardCurrencyShop;
            h.coins?.RemoveAll(i => Owns(account, i));
            h.energies?.RemoveAll(i => Owns(account, i));
            h.vips?.RemoveAll(i => Owns(account, i));
            h.stickers?.RemoveAll(i => Owns(account, i));
            h.avatars?.RemoveAll(i => i.oneTimeOffer && Owns(account, i));
            return shop;
        }

        public static void SetAvatarPart(Account account, int avatarPartId)
        {
            var parts = PartIds(account.details.avatarPartIds);
            parts.RemoveAll(p => p / 1000 == avatarPartId / 1000);
            parts.Add(avatarPartId);
            account.details.avatarPartIds = string.Join("-", parts);
        }

        public float ExperienceFactor(Account account) =>
            account.experienceFactorExpiration > Now ? account.experienceFactor : 1;

        public bool ConfirmEmail(long userId, string code = null)
        {
            lock (this)
            {
                var account = accounts.GetValueOrDefault(userId);
                if (account?.emailConfirmationCode == null || code != null && code != account.emailConfirmationCode)
                    return false;
                account.details.emailConfirmed = true;
                account.emailConfirmationCode = null;
                return true;
            }
        }

        public void RevokeTokens(long userId)
        {
            foreach (var tokens in new[] { accessTokens, refreshTokens })
                foreach (var key in tokens.Where(t => t.Value.userId == userId).Select(t => t.Key).ToList())
                    tokens.Remove(key);
        }
    }
}
