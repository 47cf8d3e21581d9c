/*
 * Chat message text addressed to one game id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class GameMessageApiInput 
    {
        public long gameId { get; set; }
        public string message { get; set; }
    }
}
