/*
 * One entry in a group's event list: id, type, creation time and payload.
 */
using Sysavan.Domain.Enums;
using Sysavan.Services.Models.Groups.Events;
using System;

namespace Sysavan.Services.Models.Groups
{
    public class GroupEventServiceOutput
    {
        public DateTime createdDate { get; set; }
        /// <summary>
        /// Declared as the base GroupEvent, so it can hold any derived event, such as
        /// KickGroupEvent.
        /// </summary>
        public GroupEvent data { get; set; }
        public long id { get; set; }
        public GroupEventType type { get; set; }
    }
}
