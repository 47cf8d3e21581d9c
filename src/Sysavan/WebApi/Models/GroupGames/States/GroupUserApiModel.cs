/*
 * Group member for group-game setup: id, name, level, avatar parts, role, score and whether they
 * are ready for a group game.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.WebApi.Models.GroupGames.States
{
    public class GroupUserApiModel
    {
        public string avatarPartIds { get; set; }
        public string displayName { get; set; }
        public long id { get; set; }
        public int level { get; set; }
        public bool readyForGroupGame { get; set; }
        public GroupRole role { get; set; }
        public int score { get; set; }
    }
}
