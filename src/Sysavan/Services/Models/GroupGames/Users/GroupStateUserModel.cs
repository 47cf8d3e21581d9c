/*
 * Extends the user profile with a group role, a score and a ready-for-group-game flag.
 */
using Sysavan.Domain.Enums;

namespace Sysavan.Services.Models.GroupGames.Users
{
    public class GroupStateUserModel : UserModel
    {
        public bool readyForGroupGame { get; set; }

        public GroupRole role { get; set; }

        public int score { get; set; }
    }
}
