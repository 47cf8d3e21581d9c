/*
 * Builds endpoint URLs from ServerSettings by plain string concatenation.
 */
namespace Sysavan.WebApi.Infrastructure
{
    public class UrlService : IUrlService
    {
        private readonly ServerSettings _serverSettings;

        public UrlService(ServerSettings serverSettings)
        {
            _serverSettings = serverSettings;
        }

        public string CreateUrl(string apiPath, string version = null)
        {
            // With hostAddress H and apiVersion 2, CreateUrl("games/get") yields
            // H/api/v2/games/get; passing version 3 yields H/api/v3/games/get.
            return _serverSettings.hostAddress + "/api/v" + (version ?? _serverSettings.apiVersion) + "/" + apiPath;
        }
    }
}
