/*
 * Runs the base tutorial lifecycle. Run asks QueryRun, then OnRun activates the GameObject, marks
 * it running and raises onRun. Complete asks QueryComplete, then OnComplete marks it completed,
 * raises onComplete and deactivates the GameObject.
 */
using System;

using UnityEngine;

namespace Sysavan.Core.Tutorials
{
    public abstract class Tutorial : MonoBehaviour
    {
        public string id;

        public TutorialStatus status { get; private set; }

        public event Action<Tutorial> onComplete;

        public event Action onRun;


        #region Public

        public virtual void Complete()
        {
            if (!QueryComplete()) return;

            OnComplete();
        }

        public virtual void OnComplete()
        {
            status = TutorialStatus.Completed;

            // Raised before deactivation, so handlers still see the GameObject active.
            onComplete?.Invoke(this);

            gameObject.SetActive(false);
        }

        public virtual void OnRun()
        {
            gameObject.SetActive(true);

            status = TutorialStatus.Running;

            onRun?.Invoke();
        }

        public virtual bool QueryComplete()
        {
            return true;
        }

        public virtual bool QueryRun()
        {
            return true;
        }

        /// <summary>
        /// Returns false and changes nothing when QueryRun refuses.
        /// </summary>
        public virtual bool Run()
        {
            if (!QueryRun()) return false;

            OnRun();

            return true;
        }

        #endregion
    }
}
