/*
 * Converts web API group event models to service outputs, either one at a time or a sequence into
 * a list.
 */
using Sysavan.Services.Models.Groups;
using Sysavan.WebApi.Models.Groups;
using System.Collections.Generic;

namespace Sysavan.Services
{
    public interface IGroupEventsService
    {
        GroupEventServiceOutput DeserializeGroupEvent(GroupEventApiOutput @event);
        List<GroupEventServiceOutput> DeserializeGroupEvents(IEnumerable<GroupEventApiOutput> events);
    }
}
