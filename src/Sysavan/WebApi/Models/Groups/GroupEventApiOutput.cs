/*
 * One group event: its id, creation time, event type and chat text.
 */
using Sysavan.Domain.Enums;
using System;

namespace Sysavan.WebApi.Models.Groups
{
    public class GroupEventApiOutput
    {
        public string chat { get; set; }
        public GroupEventType chatType { get; set; }
        public DateTime createdDate { get; set; }
        public long id { get; set; }
    }
}
