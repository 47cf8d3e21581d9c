// Stand-in for the game's server: the Ads controller (rewarded videos and their cooldown).
using Sysavan.WebApi.Infrastructure;
using Sysavan.WebApi.Models.Ads;

namespace GameServer
{
    public static class AdsEndpoints
    {
        public static void Map(Api api)
        {
            api.Post("Ads/SeenVideo", SeenVideo);
            api.Post("Ads/Tapsell", c => Api.Ok());
        }

        static Result SeenVideo(Call c)
        {
            var me = c.account.details;
            if (me.nextValidAdTime > State.Now)
                return State.Refuse("هنوز زمان دیدن ویدیوی بعدی نرسیده");
            me.energies += c.state.data.settings.videoSeenEnergiesReward;
            me.nextValidAdTime = State.Now.AddMinutes(c.state.data.videoAdCooldownMinutes);
            return Api.Ok(new MarkAdAsSeenApiOutput { nextValidTime = me.nextValidAdTime.Value });
        }
    }
}
