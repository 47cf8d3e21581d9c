/*
 * One account summary: user id, display name, level, score and an avatar part ids string.
 */
namespace Sysavan.WebApi.Models.Account
{
    public class AccountsByDeviceIdApiOutput
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public int level { get; set; }
        public int score { get; set; }
        public long userId { get; set; }
    }
}
