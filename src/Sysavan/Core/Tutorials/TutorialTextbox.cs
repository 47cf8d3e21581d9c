/*
 * A tutorial textbox whose Close hides its own GameObject and then raises onClose. A pointer click
 * closes it only when closeOnClick is set, but Close can also be called from code at any time.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Sysavan.Core.Tutorials
{
    public class TutorialTextbox : MonoBehaviour, IPointerClickHandler
    {
        public bool closeOnClick;

        public event Action onClose;

        public void Close()
        {
            gameObject.SetActive(false);

            onClose?.Invoke();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (closeOnClick)
            {
                Close();
            }
        }
    }
}
