/*
 * Game id together with a flag for blocking that game's chat.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class BlockUserGameChatApiInput
    {
        public bool chatBlocked { get; set; }
        public long gameId { get; set; }
    }
}
