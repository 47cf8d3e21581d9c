/*
 * Shows one sticker in a reusable cell and reports clicks through onClick, passing the cell
 * itself.
 */
using System;
using Sysavan.Services.Models.Messaging;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class StickerCellView : MonoBehaviour
    {
        public Button button;
        public Action<StickerCellView> onClick;
        public Image stickerImage;

        public StickerDescriptor sticker { get; private set; }

        public void Set(StickerDescriptor sticker)
        {
            this.sticker = sticker;
            // A null sticker hides the cell; rows use this to leave unused slots empty.
            if (sticker == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            this.stickerImage.sprite = sticker.sprite;
            if (!this.gameObject.activeSelf)
                this.gameObject.SetActive(true);

            // Clearing first keeps a reused cell from stacking listeners; the lambda reads onClick
            // at click time, so a value assigned after Set is the one used.
            this.button.onClick.RemoveAllListeners();
            this.button.onClick.AddListener(() => this.onClick(this));
        }
    }
}
