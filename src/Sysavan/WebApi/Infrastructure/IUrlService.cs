/*
 * Declares building a full endpoint URL from an API path, with an optional version.
 */
namespace Sysavan.WebApi.Infrastructure
{
    public interface IUrlService
    {
        string CreateUrl(string apiPath, string version = null);
    }
}
