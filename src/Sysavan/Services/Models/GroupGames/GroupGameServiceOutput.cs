/*
 * Full state of a group game: id, start date, categories, both groups, the participating users and
 * per-round progress.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.GroupGames.Users;
using System;
using System.Collections.Generic;

namespace Sysavan.Services.Models.GroupGames
{
    public class GroupGameServiceOutput
    {
        public Category[] categories { get; set; }

        public GroupModel currentGroup { get; set; }

        /// <summary>
        /// Nullable, so a game that has no end yet carries no end date.
        /// </summary>
        public DateTime? endDate { get; set; }

        public IList<GroupGameRoundServiceModel> groupGameRounds { get; set; }

        public IList<UserModel> groupGameUsers { get; set; }

        public long id { get; set; }

        public GroupModel opponentGroup { get; set; }

        public DateTime startDate { get; set; }
    }
}
