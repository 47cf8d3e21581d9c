/*
 * Input model holding one requester id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class RequesterApiInput
    {
        public long requesterId { get; set; }
    }
}
