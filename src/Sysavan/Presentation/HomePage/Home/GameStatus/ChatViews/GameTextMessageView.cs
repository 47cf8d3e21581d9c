/*
 * Chat row showing a text message and its elapsed time; the text passes through
 * StringUtils.StripSurrogatePairs before display, and Set returns the view for chaining.
 */
using Sysavan.Core;
using Sysavan.Services.Infrastructure;
using System;
using TMPro;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.ChatViews
{
    public class GameTextMessageView : GameEventItemView
    {
        public TextMeshProUGUI messageText;

        //public methods
        public GameTextMessageView Set(long userId, string text, DateTime createdDate)
        {
            base.Set(userId);
            messageText.text = StringUtils.StripSurrogatePairs(text);
            dateText.text = DateTimeUtils.ToPersianElapsedTimeString(createdDate, ServerTime.now);
            return this;
        }
    }
}
