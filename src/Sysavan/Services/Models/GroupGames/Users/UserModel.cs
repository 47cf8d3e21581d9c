/*
 * Base profile shape (id, name, level, avatar parts) that the active-game and group-state user
 * models extend.
 */
namespace Sysavan.Services.Models.GroupGames.Users
{
    public class UserModel
    {
        public string avatarPartIds { get; set; }

        public string displayName { get; set; }

        public long id { get; set; }

        public int level { get; set; }
    }
}
