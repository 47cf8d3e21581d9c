/*
 * Chat row showing a sticker sprite and the time elapsed since it was sent. Set fills both,
 * writing the date label directly without SetCreatedDate's visibility toggle, and returns the view
 * so calls can chain.
 */
using Sysavan.Services.Infrastructure;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.ChatViews
{
    public class GameStickerMessageView : GameEventItemView
    {
        public Image stickerImage;

        //public methods
        public GameStickerMessageView Set(long userId, Sprite sticker, DateTime createdDate)
        {
            base.Set(userId);
            dateText.text = DateTimeUtils.ToPersianElapsedTimeString(createdDate, ServerTime.now);
            stickerImage.sprite = sticker;
            return this;
        }
    }
}
