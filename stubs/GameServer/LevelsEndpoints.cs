// Stand-in for the game's server: the Levels controller.
using Sysavan.WebApi.Infrastructure;

namespace GameServer
{
    public static class LevelsEndpoints
    {
        public static void Map(Api api)
        {
            api.Get("Levels/GetAll", c => Api.Ok(c.state.data.levels));
        }
    }
}
