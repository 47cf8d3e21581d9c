/*
 * Shows a sticker picker: a row of sticker pack icons built from the messaging service, and a
 * scroller of stickers for the chosen pack. Open fills the pack row, wires the scroller's
 * selection callback and loads the first pack. Picking a pack reloads the scroller. Picking a
 * sticker stores it, raises onSelectSticker and closes the dialog.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using Sysavan.Services;
using Sysavan.Services.Models.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class StickerDialogBox : DialogBox
    {
        public Button dimButton;public Dialogs.StickerDialog.StickerDialogBoxScrollController stickerScroller;

        IMessagingService _messagingService;

        [Header("Pack ListView")] public StickerPackItemView packItemViewPrefab;public Transform packListViewContainer;
        /// <summary>
        /// Created on the first Open that finds at least one pack, then reused and cleared on later
        /// opens.
        /// </summary>
        ListView<int, StickerPackItemView> _packListView;

        public StickerDescriptor selectedSticker { get; private set; }
        public event Action<StickerDescriptor> onSelectSticker;
        
        public override void Escape()
        {
            base.Escape();
            Close();
        }

        [Inject]
        public void InjectServices(IMessagingService messagingService)
        {
            _messagingService = messagingService;
        }

        public StickerDialogBox Open()
        {
            PopulatePackListView();

            // Reassigned on every Open, so the scroller holds only one handler. A selection
            // records the sticker before it notifies subscribers and closes.
            stickerScroller.onSelect = sticker =>
            {
                selectedSticker = sticker;

                onSelectSticker?.Invoke(sticker);
                Close();
            };

            // Loads the pack keyed by the first pack item. With no packs this is skipped, so the
            // scroller keeps whatever it last showed.
            if (_packListView != null && _messagingService.GetAvailableStickerPacks()?.Count > 0)
                stickerScroller.Reload(_messagingService.stickerPacks[_packListView[0]]);

            base.Open();

            return this;
        }

        protected override void Awake()
        {
            base.Awake();

            // Clicks on the backdrop are ignored unless the dialog is open, so a click while or
            // after it closes does not close it again or play the back sound.
            dimButton.onClick.AddListener(() =>
            {
                if (!opened)
                    return;

                Close();
                AudioPlayer.instance.Play("AudioBack");
            });
        }

        void InitializePackListView()
        {
            // The first delegate reuses the given view, or instantiates one from the prefab under
            // the container, and sets its pack icon. The second destroys a view's GameObject. The
            // third reloads the sticker scroller with the clicked pack and plays the click sound.
            _packListView = new ListView<int, StickerPackItemView>(
                (item, view) =>
                {
                    view = view ?? Instantiate(packItemViewPrefab, packListViewContainer).GetComponent<StickerPackItemView>();
                    view.Set(_messagingService.GetPackIcon(item));

                    return view;
                },
                (item, view) =>
                {
                    Destroy(view.gameObject);
                    
                    return;
                },
                item =>
                {
                    stickerScroller.Reload(_messagingService.stickerPacks[item]);
                    AudioPlayer.instance.Play("AudioClick");
                }
            );
        }

        void PopulatePackListView()
        {
            // With no packs the method returns before the list view is created or cleared, so
            // items from an earlier open stay in place.
            var stickerPacks = _messagingService.GetAvailableStickerPacks();

            if (stickerPacks == null || stickerPacks.Count == 0)
                return;

            if (_packListView == null)
                InitializePackListView();

            // Cleared before the keys are added again, so each pack appears once after repeated
            // opens.
            _packListView.Clear();

            foreach (var item in stickerPacks)
                _packListView.AddItem(item.Key);

            _packListView.Refresh();
        }
    }
}
