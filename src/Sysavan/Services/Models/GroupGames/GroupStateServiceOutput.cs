/*
 * Bundles a group's game status: the state, this user's ready flag, the members, the active game
 * details and the last finished game. It adds the coin rewards for a win, tie and loss,
 * `startGameCoins`, the game duration in hours and `participantNumbers`.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames.Users;
using System.Collections.Generic;

namespace Sysavan.Services.Models.GroupGames
{
    public class GroupStateServiceOutput
    {
        public ActiveGameDetailsServiceModel activeGameDetails { get; set; }

        public int coinRewardForLosing { get; set; }

        public int coinRewardForTying { get; set; }

        public int coinRewardForWinning { get; set; }

        public int gameDurationHours { get; set; }

        public GroupGameHistoryServiceOutput lastFinishedGame { get; set; }

        public int[] participantNumbers { get; set; }

        public int startGameCoins { get; set; }

        public GroupGameState state { get; set; }

        public bool userReadyState { get; set; }

        public IEnumerable<GroupStateUserModel> users { get; set; }
    }
}
