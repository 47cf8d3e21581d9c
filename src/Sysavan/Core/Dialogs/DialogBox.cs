/*
 * Base for dialogs: Open activates the object and, when handlesBackStack is set, registers it with
 * DialogBoxManager. Close unregisters it and finishes one frame later, raising onClose and then
 * destroying or hiding the object. Subclasses override Escape for the back action, along with the
 * lifecycle hooks.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Sysavan.Core.Dialogs
{
    [RequireComponent(typeof(Canvas))]
    public class DialogBox : MonoBehaviour
    {
        public TextMeshProUGUI titleText;

        internal bool handlesBackStack;
        internal bool destroyOnClose;

        public event Action<DialogBox> onClose;

        public bool opened { get; private set; }

        public string title
        {
            get => titleText ? titleText.text : null;
            set
            {
                if (titleText)
                    titleText.text = value;
            }
        }

        public virtual DialogBox Open()
        {
            gameObject.SetActive(true);
            opened = true;
            if (handlesBackStack)
                DialogBoxManager.Push(this);
            return this;
        }

        /// <summary>
        /// Calling Close when already closed does nothing, so onClose fires once per opening.
        /// </summary>
        public DialogBox Close()
        {
            if (!opened)
                return this;
            opened = false;
            DialogBoxManager.Pop(this);
            StartCoroutine(Closing());
            return this;
        }

        public virtual void Escape()
        {
        }

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        IEnumerator Closing()
        {
            yield return null;
            onClose?.Invoke(this);
            // If Open ran again during the frame wait, opened is true and the object stays
            // visible; destroyOnClose still destroys it.
            if (destroyOnClose)
                Destroy(gameObject);
            else if (!opened)
                gameObject.SetActive(false);
        }
    }
}
