/*
 * Input model holding a sequence of user ids.
 */
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.GroupGames
{
    public class StartSearchingApiInput
    {
        public IEnumerable<long> userIds { get; set; }
    }
}
