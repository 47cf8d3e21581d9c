/*
 * Input model holding a single experience accelerator id.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class ExperienceAcceleratorApiInput
    {
        public int experienceAcceleratorId { get; set; }
    }
}
