/*
 * Input model holding one round id.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class ConfirmStartGameApiInput 
    {
        public long roundId { get; set; }
    }
}
