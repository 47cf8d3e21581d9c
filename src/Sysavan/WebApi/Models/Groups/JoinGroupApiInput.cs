/*
 * Input model holding one group id.
 */
namespace Sysavan.WebApi.Models.Groups
{
    public class JoinGroupApiInput
    {
        public long groupId { get; set; }
    }
}
