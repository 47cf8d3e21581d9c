/*
 * Input model holding one requester id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class BlockFriendlyGameApiInput
    {
        public long requesterId { get; set; }
    }
}
