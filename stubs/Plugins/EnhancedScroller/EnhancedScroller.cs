// Stand-in for EnhancedScroller (EnhancedUI.EnhancedScroller): a list that builds every cell through its delegate under a "Container" child.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [NonSerialized] public int cellIndex;
        [NonSerialized] public int dataIndex;
        [NonSerialized] public bool active;

        public virtual void RefreshCellView() { }
    }

    public class EnhancedScroller : MonoBehaviour
    {
        public enum TweenType { immediate, linear }
        public enum LoopJumpDirectionEnum { Closest, Up, Down }

        public RectOffset padding = new RectOffset();
        public ScrollerScrolledDelegate scrollerScrolled;

        IEnhancedScrollerDelegate _delegate;
        bool _reloadData;
        float _scrollPosition;
        RectTransform _container;
        readonly List<EnhancedScrollerCellView> _cells = new List<EnhancedScrollerCellView>();
        readonly List<float> _sizes = new List<float>();

        public IEnhancedScrollerDelegate Delegate { get => _delegate; set { _delegate = value; _reloadData = true; } }

        /// <summary>
        /// Only height is measured, so this stub scrolls only vertically; EnhancedScroller also
        /// supports horizontal scrolling.
        /// </summary>
        float viewportSize => ((RectTransform)transform).rect.height;

        public float ScrollSize
        {
            get
            {
                float content = padding.top + padding.bottom;
                foreach (var size in _sizes) content += size;
                return Math.Max(0, content - viewportSize);
            }
        }

        public float ScrollPosition
        {
            get => _scrollPosition;
            set
            {
                value = Math.Max(0, Math.Min(value, ScrollSize));
                if (value == _scrollPosition) return;
                _scrollPosition = value;
                scrollerScrolled?.Invoke(this, new Vector2(0, 1 - NormalizedScrollPosition), _scrollPosition);
            }
        }

        public float NormalizedScrollPosition => _scrollPosition <= 0 ? 0 : _scrollPosition / ScrollSize;

        RectTransform Container
        {
            get
            {
                if (_container) return _container;
                var go = new GameObject("Container");
                go.transform.SetParent(transform, false);
                return _container = (RectTransform)go.transform;
            }
        }

        /// <summary>
        /// This stub builds every cell and recycles none, while EnhancedScroller creates only the
        /// visible cells and reuses them from a pool.
        /// </summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            _reloadData = false;
            foreach (var cell in _cells)
                if (cell) { cell.active = false; cell.gameObject.SetActive(false); Destroy(cell.gameObject); }
            _cells.Clear();
            _sizes.Clear();
            if (_delegate != null)
            {
                var count = _delegate.GetNumberOfCells(this);
                for (var i = 0; i < count; i++) _sizes.Add(_delegate.GetCellViewSize(this, i));
                for (var i = 0; i < count; i++)
                {
                    var cell = _delegate.GetCellView(this, i, i);
                    cell.cellIndex = i;
                    cell.dataIndex = i;
                    cell.active = true;
                    cell.transform.SetParent(Container, false);
                    _cells.Add(cell);
                }
            }
            ScrollPosition = scrollPositionFactor * ScrollSize;
        }

        /// <summary>
        /// Always makes a new copy, while EnhancedScroller first reuses a recycled cell with the
        /// same cellIdentifier.
        /// </summary>
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab) => Instantiate(cellPrefab, Container, false);

        public void RefreshActiveCellViews()
        {
            foreach (var cell in _cells.ToArray())
                if (cell && cell.active) cell.RefreshCellView();
        }

        /// <summary>
        /// Always jumps at once and ignores tweenType, tweenTime, useSpacing and the loop
        /// arguments; EnhancedScroller can tween to the cell over tweenTime.
        /// </summary>
        public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
            TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null,
            LoopJumpDirectionEnum loopJumpDirection = LoopJumpDirectionEnum.Closest, bool forceCalculateRange = false)
        {
            if (_sizes.Count > 0)
            {
                dataIndex = Math.Max(0, Math.Min(dataIndex, _sizes.Count - 1));
                float position = padding.top;
                for (var i = 0; i < dataIndex; i++) position += _sizes[i];
                ScrollPosition = position - scrollerOffset * viewportSize + cellOffset * _sizes[dataIndex];
            }
            jumpComplete?.Invoke();
        }

        void Update()
        {
            if (_reloadData) ReloadData();
        }
    }
}
