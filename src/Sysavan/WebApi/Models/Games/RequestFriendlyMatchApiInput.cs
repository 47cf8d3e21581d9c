/*
 * Input model holding one friend id.
 */
namespace Sysavan.WebApi.Models.Games
{
    public class RequestFriendlyMatchApiInput 
    {
        public long friendId { get; set; }
    }
}
