/*
 * Pairs a game identifier with a DateTime and has no logic.
 */
using System;

namespace Sysavan.WebApi.Models.Startup
{
    public class GameModifiedDate
    {
        public DateTime date { get; set; }
        public long gameId { get; set; }
    }
}
