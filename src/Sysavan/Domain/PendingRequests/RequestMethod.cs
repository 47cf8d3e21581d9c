/*
 * Two request methods, Get = 0 and Post = 1; the default value is Get.
 */
namespace Sysavan.Domain.PendingRequests
{
    public enum RequestMethod
    {
        Get,
        Post
    }
}
