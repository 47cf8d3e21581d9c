/*
 * Input model holding one ready flag.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class SetReadyStateApiInput 
    {
        public bool isReady { get; set; }
    }
}
