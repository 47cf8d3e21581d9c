/*
 * Base for motion components that animate a view of type T on the same GameObject, with at most
 * one per object. target is found with GetComponent on first use and cached. StartDebug records
 * the current time and frame count. EndDebug prints the elapsed seconds and frames, only in the
 * editor and only when debug is on, and colours the line with the subclass's debugColor.
 */
using UnityEngine;

namespace Sysavan.Core.Views
{    
    [DisallowMultipleComponent]
    public abstract class ViewMotion<T> : MonoBehaviour where T : MonoBehaviour
    {
        [SerializeField]
        protected bool debug = true;

        private int _frame;
        private T _target;
        private float _time;


        public T target
        {
            get
            {
                if (!_target)
                {
                    _target = GetComponent<T>();
                }

                return _target;
            }
        }

        protected virtual Color32? debugColor => null;


        protected void EndDebug()
        {
            if (!Application.isEditor)
            {
                return;
            }

            if (!debug)
            {
                return;
            }

            // For example, starting at time 1.0 on frame 60 and ending at 1.5 on frame 90 logs
            // Time: 0.5 and frame: 30.
            var message = $"{GetType().Name}\t\tTime: {Time.time - _time}\t\tframe: {Time.frameCount - _frame}";

            if (debugColor != null)
            {
                // Each channel is printed as two hex digits, so Color.blue becomes
                // color=#0000FFFF.
                print($"<color=#{debugColor.Value.r:X2}{debugColor.Value.g:X2}{debugColor.Value.b:X2}{debugColor.Value.a:X2}>{message}</color>");
            }
            else
            {
                print(message);
            }
        }

        protected void StartDebug()
        {
            _time = Time.time;
            _frame = Time.frameCount;
        }
    }
}
