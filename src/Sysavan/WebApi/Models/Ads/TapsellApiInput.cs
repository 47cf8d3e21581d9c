/*
 * Input model holding one suggestion id string.
 */
namespace Sysavan.WebApi.Models.Ads
{
    public class TapsellApiInput 
    {
        public string suggestionId { get; set; }
    }
}
