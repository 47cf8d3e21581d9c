/*
 * Summary of a finished group game: its id, end date and both groups.
 */
using System;

namespace Sysavan.Services.Models.GroupGames
{
    public class GroupGameHistoryServiceOutput
    {
        public GroupModel currentGroup { get; set; }

        public DateTime endDate { get; set; }

        public long id { get; set; }

        public GroupModel opponentGroup { get; set; }
    }
}
