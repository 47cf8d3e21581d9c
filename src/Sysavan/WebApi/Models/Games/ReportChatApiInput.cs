/*
 * Input model holding the game id whose chat is reported.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class ReportChatApiInput
    {
        public long gameId { get; set; }
    }
}
