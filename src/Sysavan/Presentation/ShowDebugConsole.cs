/*
 * Opens the in-game debug console after a hidden gesture: press and hold in the top-right,
 * bottom-right, bottom-left and top-left screen quarters, in that order. Update starts the chain
 * on a mouse-down. Each step waits up to restWindow for a press, needs the pointer in its quarter,
 * and needs a release within tolerance of duration while still in that quarter. A failed step ends
 * the chain and lets Update start over. Success activates debugLogManager's GameObject and
 * disables this component.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sysavan.Presentation
{
    public class ShowDebugConsole : MonoBehaviour
    {
        /// <summary>
        /// Static and set from outside; it must be assigned before the gesture completes.
        /// </summary>
        public static IngameDebugConsole.DebugLogManager debugLogManager { get; set; }
        public float duration = 2f;
        public float restWindow = 2f;
        public float tolerance = 1f;

        [SerializeField]
        private bool debug;

        private Rect _bottomLeftRect;

        private Rect _bottomRightRect;

        /// <summary>
        /// Value drawn by OnGUI while a hold is being measured; null otherwise.
        /// </summary>
        private float? _debugTime;

        private bool _isChecking;
        private bool _isValidPattern;

        private Rect _topLeftRect;

        private Rect _topRightRect;

        /// <summary>
        /// Loops while Time.time is below maxTime and the button is still down. Success means a
        /// release strictly between minTime and maxTime. With duration 2 and tolerance 1 starting
        /// at t=10, minTime is 11 and maxTime is 13, so a release between 11 and 13 passes and
        /// holding until 13 fails.
        /// </summary>
        private IEnumerator CheckIfMouseButtonIsHeld(float duration, float tolerance, Action<bool> onDone)
        {
            // _isChecking stops Update from starting a new chain while a hold is measured.
            _isChecking = true;
            var time = Time.time + duration;
            var minTime = time - tolerance;
            var maxTime = time + tolerance;

            while (Time.time < minTime || Time.time < maxTime)
            {
                if (Input.GetMouseButton(0))
                {
                    // In the example above this reads -3 at the start and grows with the time
                    // held.
                    _debugTime = Time.time - minTime - duration;
                    yield return null;
                    continue;
                }
                break;
            }

            _debugTime = null;

            _isChecking = false;

            var successful = Time.time > minTime && Time.time < maxTime;

            onDone(successful);
        }

        private IEnumerator CheckIfMouseButtonIsHeldInRect(float restWindow, float duration, float tolerance, Rect screenRect, Action<bool> onDone)
        {
            // The wait ends at once if the button is already down, as when Update starts the first
            // step on a mouse-down.
            var time = Time.time;

            while (Time.time - time < restWindow)
            {
                if (Input.GetMouseButton(0))
                {
                    break;
                }
                yield return null;
            }

            // The position is checked even when restWindow ran out without a press.
            if (!screenRect.Contains(Input.mousePosition))
            {
                onDone(false);
                yield break;
            }

            // Unity runs the nested iterator to its end before this coroutine resumes.
            yield return CheckIfMouseButtonIsHeld(duration, tolerance, (successful) =>
            {
                if (!successful)
                {
                    onDone(false);
                    return;
                }

                onDone(screenRect.Contains(Input.mousePosition));
            });
        }

        private void OnGUI()
        {
            if (debug is false)
            {
                return;
            }

            if (_debugTime is null)
            {
                return;
            }

            GUILayout.Box(_debugTime.ToString());
        }

        private void OnPatternCompleted()
        {
            if (debugLogManager.gameObject.activeSelf)
            {
                return;
            }

            debugLogManager.gameObject.SetActive(true);
            enabled = false;
        }

        private void Start()
        {
            var width = Screen.width * 0.5f;
            var height = Screen.height * 0.5f;

            // Screen and mouse coordinates start at the bottom-left, so y = height marks the top
            // half.
            _topLeftRect = new Rect(0, height, width, height);
            _topRightRect = new Rect(width, height, width, height);

            _bottomLeftRect = new Rect(0, 0, width, height);
            _bottomRightRect = new Rect(width, 0, width, height);
        }

        private void Update()
        {
            if (_isChecking)
            {
                return;
            }

            if (_isValidPattern)
            {
                return;
            }

            if (Input.GetMouseButtonDown(0))
            {
                StartCoroutine(CheckIfMouseButtonIsHeldInRect(restWindow, duration, tolerance, _topRightRect, (successful1) =>
                {
                    // A true flag after each passing step stops Update from starting another
                    // chain; a failed step sets it false again.
                    _isValidPattern = successful1;

                    if (successful1)
                    {
                        StartCoroutine(CheckIfMouseButtonIsHeldInRect(restWindow, duration, tolerance, _bottomRightRect, (successful2) =>
                        {
                            _isValidPattern = successful2;
                            print($"successful2 {_isValidPattern}");
                            if (successful2)
                            {
                                StartCoroutine(CheckIfMouseButtonIsHeldInRect(restWindow, duration, tolerance, _bottomLeftRect, (successful3) =>
                                {
                                    _isValidPattern = successful3;
                                    print($"successful3 {_isValidPattern}");
                                    if (successful3)
                                    {
                                        StartCoroutine(CheckIfMouseButtonIsHeldInRect(restWindow, duration, tolerance, _topLeftRect, (successful4) =>
                                        {
                                            print($"successful4 {_isValidPattern}");
                                            if (successful4)
                                            {
                                                OnPatternCompleted();
                                            }
                                            // Reset after the last step whether it passed or not.
                                            // After a pass that opened the console, the component
                                            // is already disabled, so Update no longer runs.
                                            _isValidPattern = false;
                                        }));
                                    }
                                }));
                            }
                        }));
                    }
                }));
            }
        }
    }
}
