/*
 * Entity describing one request by id, RequestMethod, url and postData string.
 */
namespace Sysavan.Domain.PendingRequests
{
    public class PendingRequest : Entity
    {
        public string id { get; set; }
        public RequestMethod method { get; set; }
        public string postData { get; set; }
        public string url { get; set; }
    }
}
