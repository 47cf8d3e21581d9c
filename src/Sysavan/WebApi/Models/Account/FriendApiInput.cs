/*
 * Input model holding one user id.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class FriendApiInput
    {
        public long userId { get; set; }
    }
}
