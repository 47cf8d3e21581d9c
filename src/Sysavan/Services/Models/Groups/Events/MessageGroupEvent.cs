/*
 * Group event carrying a message, with a richer user type.
 */
using Sysavan.Services.Models.Messaging;

namespace Sysavan.Services.Models.Groups.Events
{
    public class MessageGroupEvent : GroupEvent
    {
        private MessageGroupUser _user;
        public MessageModel message { get; set; }
        /// <summary>
        /// Hides the base user, and the setter writes both copies. Assigning through a GroupEvent
        /// reference updates only the base copy, so this getter keeps its old value.
        /// </summary>
        public new MessageGroupUser user { get => _user; set => base.user = _user = value; }
    }
}
