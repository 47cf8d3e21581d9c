/*
 * Carries one category row's data for the status item view: the category, the play-button state,
 * the subround results and the entry coin price.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames;

namespace Sysavan.Presentation.HomePage.Groups.Games.Status
{
    public class GroupGameStatusItemModel
    {
        public Category category;
        public GroupGameStatusPlayState playState;
        public GroupGameRoundServiceModel[] rounds;
        public int gameEntryCoins;
    }
}
