/*
 * Feeds an EnhancedScroller a grid of stickers by treating each scroller cell as a row of
 * numberOfCellsPerRow stickers. A click on any sticker is forwarded through onSelect. Reload must
 * follow Awake, since it uses the scroller found there.
 */
using Sysavan.Services.Models.Messaging;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedScrollerCellView = EnhancedUI.EnhancedScroller.EnhancedScrollerCellView;

namespace Sysavan.Presentation.HomePage.Dialogs.StickerDialog {
    public class StickerDialogBoxScrollController : MonoBehaviour, IEnhancedScrollerDelegate {
        public int numberOfCellsPerRow = 4;

        public StickerRowView stickerRowViewPrefab;

        private float _cellViewSize;
        private StickerDescriptor[] _data;
        private EnhancedScroller _scroller;

        public Action<StickerDescriptor> onSelect;

        public void Reload(StickerDescriptor[] data) {
            _data = data;
            _scroller.ReloadData();
        }

        private void Awake() {
            _scroller = GetComponent<EnhancedScroller>();
        }

        private void OnCellViewClick(StickerCellView cellView) {
            onSelect?.Invoke(cellView.sticker);
        }

        private void Start() {
            _scroller.Delegate = this;
        }

        public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex) {
            var cellView = scroller.GetCellView(stickerRowViewPrefab) as StickerRowView;

            // dataIndex is a row number: with 4 stickers per row, row 2 covers stickers 8 to 11.
            int startingIndex = dataIndex * numberOfCellsPerRow;
            cellView.name = "Cell " + startingIndex + " to " + (startingIndex + numberOfCellsPerRow - 1);
            cellView.Set(_data, startingIndex, OnCellViewClick);
            return cellView;
        }

        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) {
            // Zero means the height has not been read yet, so the row height is taken once from
            // the prefab's LayoutElement minHeight and cached.
            if (_cellViewSize == 0) {
                _cellViewSize = stickerRowViewPrefab.GetComponent<LayoutElement>().minHeight;
            }

            return _cellViewSize;
        }

        public int GetNumberOfCells(EnhancedScroller scroller) {
            // Returns the number of rows needed, rounded up: 10 stickers at 4 per row give 3 rows,
            // with the last only partly filled. _data must be set before this is called.
            return Mathf.CeilToInt(_data.Length / (float)numberOfCellsPerRow);
        }
    }
}
