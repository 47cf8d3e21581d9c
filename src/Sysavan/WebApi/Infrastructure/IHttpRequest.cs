/*
 * Declares a factory for UnityWebRequest objects: GET with optional keyValues strings, and POST
 * with a byte or string body.
 */
using UnityEngine.Networking;

namespace Sysavan.WebApi.Infrastructure
{
    public interface IHttpRequest
    {
        UnityWebRequest Get(string url, params string[] keyValues);
        UnityWebRequest Post(string url, byte[] data);
        UnityWebRequest Post(string url, string data);
    }
}
