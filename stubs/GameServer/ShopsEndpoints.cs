// Stand-in for the game's server: the Shops controller.
using Sysavan.WebApi.Infrastructure;

namespace GameServer
{
    public static class ShopsEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("Shops/GetAll", c => Api.Ok(c.state.data.shop));
        }
    }
}
