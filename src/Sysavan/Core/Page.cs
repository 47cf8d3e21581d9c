/*
 * Pages share a PageStack: a root page creates one and a child joins its parent's. Closing a page
 * first closes every page above it, then pops it and raises OnClose, onClose and the static
 * onEachPageClosed in that order. Afterwards the page beneath, if now head, gets OnOpen(false),
 * while a fresh Open gets OnOpen(true).
 */
using System;
using UnityEngine;

namespace Sysavan.Core
{
    public abstract class Page : MonoBehaviour, IPage
    {
        public static event Action<Page> onEachPageOpened;
        public static event Action<Page> onEachPageClosed;

        public event Action onClose;

        public IPage parent { get; private set; }
        public PageStack stack { get; private set; }
        public bool isOpen { get; private set; }
        public bool isHead => isOpen && stack.Peek() == (IPage)this;
        /// <summary>
        /// Counts pages below as well as above, since it only checks the stack depth.
        /// </summary>
        public virtual bool hasChild => isOpen && stack.depth > 1;

        public void Open(IPage parent = null)
        {
            if (isOpen) return;

            this.parent = parent;
            stack = parent == null ? new PageStack() : parent.stack;
            stack.Push(this);
            isOpen = true;

            OnOpen(true);
            onEachPageOpened?.Invoke(this);
        }

        public void Close()
        {
            if (isOpen) CloseQuery();
        }

        public virtual void OnOpen(bool initial)
        {
        }

        protected virtual void CloseQuery()
        {
            while (stack.Peek() != (IPage)this)
            {
                var child = stack.Peek();
                child.Close();
                // A child still on top after Close declined to close, so this page stays open too.
                if (stack.Peek() == child) return;
            }
            stack.Pop();
            isOpen = false;
            var below = stack.Count > 0 ? stack.Peek() as Page : null;

            OnClose();
            onClose?.Invoke();
            onEachPageClosed?.Invoke(this);

            if (below && below.isHead) below.OnOpen(false);
        }

        protected virtual void OnClose()
        {
        }
    }
}
