/*
 * Holds one subround row: its id, which the status item view uses to find and update an existing
 * row, and the teammate and competitor display parameters, either of which may be null.
 */
using Sysavan.Services.Models.GroupGames.Users;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameStatusSubroundModel
    {
        public GroupGameUserInfoViewParams competitorParams;
        public long id;
        public GroupGameUserInfoViewParams teammateParams;

        public GroupGameStatusSubroundModel(long id,
            GroupGameUserInfoViewParams teammateParams,
            GroupGameUserInfoViewParams competitorParams)
        {
            this.id = id;
            this.teammateParams = teammateParams;
            this.competitorParams = competitorParams;
        }
    }
}
