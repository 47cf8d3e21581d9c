/*
 * Keeps a list of data items and a parallel list of Unity views in step. Views are built through
 * the caller's render callback and torn down through the dispose callback. Render(i) hands the
 * callback the view already in slot i, if there is one, and stores the result there or appends it,
 * so slots must be filled in index order. Refresh re-renders every item and then disposes any
 * views left beyond the item count. Removing an item disposes its view and shifts both lists
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.Core.Views
{
    public class ListView<TItem, TView> where TView : Component, IItemView
    {
        readonly Func<TItem, TView, TView> _renderItem;
        readonly Action<TItem, TView> _disposeItem;
        readonly Action<TItem> _onPress;
        /// <summary>
        /// Entry i pairs items[i] with its view once that item is rendered. This list can be
        /// shorter than items, because the constructors copy items without rendering them until
        /// Refresh is called.
        /// </summary>
        readonly List<(TItem item, TView view)> _views = new List<(TItem, TView)>();

        public event Action<TItem> onAdd;

        public List<TItem> items { get; set; }

        public TItem this[int index]
        {
            get => items[index];
            // Replacing an item here does not re-render it; call InvalidateItemViewAt afterwards
            // to update its view.
            set => items[index] = value;
        }

        public ListView(IEnumerable<TItem> items, Func<TItem, TView, TView> renderItem, Action<TItem, TView> disposeItem, Action<TItem> onPress)
        {
            // The sequence is copied into a new list, and null gives an empty list.
            this.items = items?.ToList() ?? new List<TItem>();
            _renderItem = renderItem;
            _disposeItem = disposeItem;
            _onPress = onPress;
        }

        public ListView(Func<TItem, TView, TView> renderItem, Action<TItem, TView> disposeItem, Action<TItem> onPress)
            : this(null, renderItem, disposeItem, onPress)
        {
        }

        public void AddItem(TItem item)
        {
            items.Add(item);
            Render(items.Count - 1);
            onAdd?.Invoke(item);
        }

        public void Clear()
        {
            foreach (var (item, view) in _views)
                _disposeItem?.Invoke(item, view);
            _views.Clear();
            items.Clear();
        }

        public int GetItemIndex(TItem item) => items.IndexOf(item);

        public TView GetView(TItem item)
        {
            var index = GetItemIndex(item);
            // Returns null when the item is absent or its view has not been rendered yet.
            return index >= 0 && index < _views.Count ? _views[index].view : null;
        }

        public void InvalidateItemViewAt(int index) => Render(index);

        public void Refresh()
        {
            for (var i = 0; i < items.Count; i++)
                Render(i);
            while (_views.Count > items.Count)
                DisposeViewAt(_views.Count - 1);
        }

        public void RemoveItem(TItem item)
        {
            var index = GetItemIndex(item);
            if (index >= 0)
                RemoveItemAt(index);
        }

        public void RemoveItemAt(int index)
        {
            // An item that was never rendered has no view, so only the item itself is removed.
            if (index < _views.Count)
                DisposeViewAt(index);
            items.RemoveAt(index);
        }

        void DisposeViewAt(int index)
        {
            var (item, view) = _views[index];
            _views.RemoveAt(index);
            _disposeItem?.Invoke(item, view);
        }

        void Render(int index)
        {
            var item = items[index];
            // The renderer gets the view already in this slot, or null, and returns the view to
            // keep, so it may reuse it or replace it.
            var view = _renderItem(item, index < _views.Count ? _views[index].view : null);
            view.RegisterOnClick(() => _onPress?.Invoke(item));
            if (index < _views.Count)
                _views[index] = (item, view);
            else
                _views.Add((item, view));
        }
    }
}
