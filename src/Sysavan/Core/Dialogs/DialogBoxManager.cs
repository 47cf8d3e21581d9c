/*
 * Keeps one persistent manager that parents dialogs loaded from Resources and tracks open
 * back-stack dialogs in a list, newest last. Get instantiates a prefab under the manager, creating
 * the manager if absent. DialogBox.Open and Close call Push and Pop, and EscapeCurrentDialogBox
 * sends Escape to the newest dialog.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.Core.Dialogs
{
    [RequireComponent(typeof(Canvas))]
    public class DialogBoxManager : MonoBehaviour
    {
        const string PrefabsFolder = "Dialogs/";

        readonly List<DialogBox> _stack = new List<DialogBox>();

        public static DialogBoxManager current { get; private set; }

        public static T Get<T>(string name = null) where T : DialogBox
        {
            name = name ?? typeof(T).Name;
            var prefab = Resources.Load<GameObject>(PrefabsFolder + name);
            // AddComponent runs Awake at once, which assigns current, so the next line can use it.
            if (!current)
                new GameObject(nameof(DialogBoxManager)).AddComponent<DialogBoxManager>();
            var instance = Instantiate(prefab, current.transform);
            instance.name = name;
            var dialogBox = instance.GetComponent<T>();
            // The returned dialog is not opened yet; the caller's Open pushes it and Close
            // destroys it.
            dialogBox.handlesBackStack = true;
            dialogBox.destroyOnClose = true;
            return dialogBox;
        }

        public static void HandleBackStackOnOpening(DialogBox dialogBox)
        {
            dialogBox.handlesBackStack = true;
        }

        public bool EscapeCurrentDialogBox()
        {
            if (_stack.Count == 0)
                return false;
            _stack[_stack.Count - 1].Escape();
            return true;
        }

        internal static void Push(DialogBox dialogBox)
        {
            if (!current)
                return;
            // Removing first keeps a reopened dialog in the list only once, now at the top.
            current._stack.Remove(dialogBox);
            current._stack.Add(dialogBox);
        }

        internal static void Pop(DialogBox dialogBox)
        {
            if (current)
                current._stack.Remove(dialogBox);
        }

        void Awake()
        {
            if (current && current != this)
            {
                Destroy(gameObject);
                return;
            }
            current = this;
            DontDestroyOnLoad(gameObject);
        }
    }
}
