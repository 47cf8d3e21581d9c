// Stand-in for the game's server: the Market controller (orders of hard-currency shop items and the verification of store purchases).
using System.Linq;
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Markets;

namespace GameServer
{
    public static class MarketEndpoints
    {
        public static void Map(Api api)
        {
            foreach (var market in new[] { "Myket", "Bazaar", "IranApps" })
            {
                api.Post($"Market/Android{market}Order", Order);
                api.Post($"Market/VerifyAndroid{market}Order", Verify);
            }
        }

        static Result Order(Call c)
        {
            int id = c.Body<AndroidMyketOrderApiInput>().hardCurrencyShopItemId;
            var item = c.state.HardItem(id);
            if (item == null)
                return Api.Fail(ApiResultCode.NotFound, "این آیتم در فروشگاه پیدا نشد");
            if (c.state.Owns(c.account, item))
                return Api.Fail(ApiResultCode.AlreadyDone, "این محصول قبلا خریداری و به حساب شما اضافه شده");
            var order = new Order { userId = c.account.details.id, shopItemId = id, sku = State.Sku(id), developerPayload = State.RandomString(16) };
            c.state.orders.Add(order);
            return Api.Ok(new AndroidMyketOrderApiOutput { developerPayload = order.developerPayload, sku = order.sku });
        }

        static Result Verify(Call c)
        {
            var input = c.Body<VerifyAndroidMyketOrderApiInput>();
            if (string.IsNullOrEmpty(input.purchaseToken))
                return Api.Fail(ApiResultCode.NotFound, "خرید پیدا نشد");
            if (c.state.orders.Any(o => o.purchaseToken == input.purchaseToken))
                return Api.Fail(ApiResultCode.PurchaseAlreadyVerified, "این خرید قبلا تایید و به حساب شما اضافه شده");
            var order = c.state.orders.LastOrDefault(o => o.userId == c.account.details.id && o.sku == input.sku && o.purchaseToken == null);
            if (order == null)
                return Api.Fail(ApiResultCode.NotFound, "سفارشی برای این خرید پیدا نشد");
            order.purchaseToken = input.purchaseToken;
            c.state.Credit(c.account, c.state.HardItem(order.shopItemId));
            return Api.Ok();
        }
    }
}
