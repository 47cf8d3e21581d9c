/*
 * Participant summary: id, display name, level and an avatar part ids string.
 */
namespace Sysavan.WebApi.Models.GroupGames
{
    public class GroupGameUserApiModel
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
    }
}
