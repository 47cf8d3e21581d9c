/*
 * State of the user's group for group games: the current state, active game details, last finished
 * game, members, ready flag, coin rewards by outcome, start coins, duration in hours and the
 * allowed participant numbers.
 */
using Sysavan.Domain.Enums;
using Sysavan.WebApi.Models.GroupGames.States;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class GroupStateApiOutput
    {
        public ActiveGameDetailsApiModel activeGameDetails { get; set; }
        public int coinRewardForLosing { get; set; }
        public int coinRewardForTying { get; set; }
        public int coinRewardForWinning { get; set; }
        public int gameDurationHours { get; set; }
        public GroupGameHistoryApiOutput lastFinishedGame { get; set; }
        public int[] participantNumbers { get; set; }
        public int startGameCoins { get; set; }
        public GroupGameState state { get; set; }
        public bool userReadyState { get; set; }
        public IEnumerable<GroupUserApiModel> users { get; set; }
    }
}
