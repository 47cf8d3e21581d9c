/*
 * One round of a group game: its id, index and category, with the teammate's and the competitor's
 * progress in it.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames.Users;

namespace Sysavan.Services.Models.GroupGames
{
    public class GroupGameRoundServiceModel
    {
        public Category category { get; set; }

        public UserRoundModel competitorRound { get; set; }

        public long id { get; set; }

        public int index { get; set; }

        public UserRoundModel teammateRound { get; set; }
    }
}
