/*
 * Snapshot of a running group game: both groups, the users on each side with their played time,
 * and the start date.
 */
using Sysavan.Services.Models.GroupGames.Users;
using System;

namespace Sysavan.Services.Models.GroupGames
{
    public class ActiveGameDetailsServiceModel
    {
        public GroupModel currentGroup { get; set; }

        public GroupModel opponentGroup { get; set; }

        public ActiveGameUserModel[] opponents { get; set; }

        public DateTime startDate { get; set; }

        public ActiveGameUserModel[] users { get; set; }
    }
}
