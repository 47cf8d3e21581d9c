/*
 * Chat for one game: the messages, plus whether the user or the other user has blocked or reported
 * it.
 */
using System;
using System.Collections.Generic;

namespace Sysavan.WebApi.Models.Games
{
    public class GameChatApiOutput
    {
        public bool blockedChat { get; set; }
        public IEnumerable<ChatMessageModel> chats { get; set; }
        public bool otherUserBlockedChat { get; set; }
        public bool otherUserReportedChat { get; set; }
        public bool reportedChat { get; set; }

        /// <summary>
        /// One message with its sender's id and creation time.
        /// </summary>
        public class ChatMessageModel
        {
            public DateTime createdDate { get; set; }
            public string message { get; set; }
            public long userId { get; set; }
        }
    }
}
