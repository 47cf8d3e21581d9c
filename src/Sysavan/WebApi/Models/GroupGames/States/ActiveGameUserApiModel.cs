/*
 * Participant in an active group game, with id, name, level, avatar parts and played time.
 */
namespace Sysavan.WebApi.Models.GroupGames.States
{
    public class ActiveGameUserApiModel
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public int playedTime { get; set; }
    }
}
