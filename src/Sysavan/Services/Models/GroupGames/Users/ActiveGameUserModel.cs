/*
 * Adds a `playedTime` count to the shared user profile model.
 */
namespace Sysavan.Services.Models.GroupGames.Users
{
    public class ActiveGameUserModel : UserModel
    {
        public int playedTime { get; set; }
    }
}
