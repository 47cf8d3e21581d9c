/*
 * Group summary: id, display name, badge id and total points.
 */
namespace Sysavan.Services.Models.GroupGames
{
    public class GroupModel
    {
        public int badgeId { get; set; }

        public string displayName { get; set; }

        public long id { get; set; }

        public int totalPoints { get; set; }
    }
}
