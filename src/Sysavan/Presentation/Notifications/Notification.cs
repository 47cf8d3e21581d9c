/*
 * Timed on-screen message. Set writes the text; Show activates the object and starts a coroutine
 * that waits duration seconds, hides it, then raises onHide with this instance. Both return the
 * instance so calls chain.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.Notifications
{
    public class Notification : MonoBehaviour
    {
        public TextMeshProUGUI text;
        public float duration = 3;

        public event System.Action<Notification> onHide;

        public Notification Set(string text)
        {
            this.text.text = text;
            return this;
        }

        public Notification Show()
        {
            gameObject.SetActive(true);
            StartCoroutine(Hide());
            return this;
        }

        IEnumerator Hide()
        {
            yield return new WaitForSeconds(duration);
            gameObject.SetActive(false);
            onHide?.Invoke(this);
        }
    }
}
