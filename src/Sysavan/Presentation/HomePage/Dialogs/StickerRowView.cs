/*
 * Fills one scroller row with consecutive stickers starting at startIndex, hiding cells past the
 * end of the data. Example: 10 stickers, startIndex 8 and four cells show stickers 8 and 9 and
 * hide the other two cells.
 */
using System;
using EnhancedUI.EnhancedScroller;
using Sysavan.Services.Models.Messaging;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class StickerRowView : EnhancedScrollerCellView
    {
        public StickerCellView[] cellViews;
        public void Set(StickerDescriptor[] data, int startIndex, Action<StickerCellView> onClick)
        {
            for (var i = 0; i < this.cellViews.Length; i++)
            {
                var dataIndex = startIndex + i;
                this.cellViews[i].Set(dataIndex < data.Length ? data[dataIndex] : null);
                this.cellViews[i].onClick = onClick;
            }
        }
    }
}
