/*
 * Plain data holder grouping the user id, name, avatar parts and star counts for one user's info
 * display.
 */
namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameUserInfoViewParams
    {
        public string avatarPartIds;
        public string displayName;
        public int fullStars;
        public int halfStars;
        public int starCount;
        public long userId;
    }
}
