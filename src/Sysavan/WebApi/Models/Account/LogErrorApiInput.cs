/*
 * Error report fields: message, stack trace and type name.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class LogErrorApiInput
    {
        public string message { get; set; }
        public string stackTrace { get; set; }
        public string type { get; set; }
    }
}
