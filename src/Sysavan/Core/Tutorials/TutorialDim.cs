/*
 * Drives a full-screen dim image and a set of objects kept visible above it. Open starts a
 * coroutine on the caller that gives each transparent object an overriding Canvas and a disabled
 * GraphicRaycaster, fades the image alpha up over duration, then marks the dim Dimmed, enables the
 * raycasters and calls the open callback once. Close restores or removes the added components,
 * clears the alpha at once and calls the close callback once. Each object's original components
 * are recorded when the set is assigned, so that must happen before preparation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Core.Tutorials
{
    /// <summary>
    /// A plain serializable class, not a component: enabled is an ordinary flag, and the coroutine
    /// needs the MonoBehaviour passed to Open.
    /// </summary>
    [Serializable]
    public class TutorialDim
    {
        public float alpha;

        public Button button;

        public float duration;

        public bool enabled;
        public Image image;
        private Action _onClose;

        private Action _onOpen;

        private Dictionary<GameObject, TransparentOriginalState> _transparentObjects;

        public DimStatus status { get; private set; }

        /// <summary>
        /// Sorting order given to every transparent object's Canvas, so the object draws over
        /// canvases with a lower order.
        /// </summary>
        public int canvasSortOrder = 2;

        public event Action onClick;


        public void AddTransparentObject(GameObject gameObject)
        {
            // Replaces any existing entry for the object, and the dictionary must already exist
            // from SetTransparentObjects; the raycaster stays enabled whatever the status.
            var state = _transparentObjects[gameObject] = new TransparentOriginalState(gameObject);
            PrepareTransparentObject(state, false);
        }

        public void ChangeTransparentObjects(params GameObject[] gameObjects)
        {
            if (_transparentObjects != null)
            {
                _transparentObjects.Keys.ToList().ForEach(
                    gameObject =>
                    {
                        // A destroyed object compares false, so it is only dropped from the map
                        // without restoring components.
                        if (gameObject)
                        {
                            UnprepareTransparentObject(_transparentObjects[gameObject]);
                        }

                        _transparentObjects.Remove(gameObject);
                    }
                );
            }
            
            SetTransparentObjects(gameObjects);

            if (status == DimStatus.None) return;

            // While the status is Dimming, new raycasters are disabled and OnOpen enables them
            // later; once it is Dimmed, they are not disabled.
            _transparentObjects.Values.ToList()
                .ForEach(state => { PrepareTransparentObject(state, status == DimStatus.Dimming); });
        }

        public void Close()
        {
            UnprepareTransparentObjects();

            var color = image.color;
            color.a = 0;
            image.color = color;

            _onClose?.Invoke();
            _onClose = null;

            status = DimStatus.None;
        }

        public void Open(MonoBehaviour monoBehaviour, Action onOpen, Action onClose)
        {
            status = DimStatus.Dimming;

            this._onOpen = onOpen;
            this._onClose = onClose;

            // StartCoroutine runs WaitForOpen up to its first yield immediately, so the objects
            // are prepared before this returns; with a duration of zero or less, the whole open,
            // including the callback, finishes here.
            monoBehaviour.StartCoroutine(WaitForOpen());


            if (button)
            {
                button.onClick.RemoveListener(OnDimClick);
                button.onClick.AddListener(OnDimClick);
            }
        }

        #region Public

        public void SetTransparentObjects(params GameObject[] gameObjects)
        {
            // Records each object's current Canvas and raycaster; a repeated object makes
            // ToDictionary throw.
            _transparentObjects = gameObjects.ToDictionary(g1 => g1, g2 => new TransparentOriginalState(g2));
        }

        #endregion

        #region Callbacks

        private void OnDimClick()
        {
            onClick?.Invoke();
        }

        private void OnOpen()
        {
            _transparentObjects.Keys.ToList().ForEach(g => { g.GetComponent<GraphicRaycaster>().enabled = true; });

            _onOpen?.Invoke();
            _onOpen = null;
        }

        #endregion

        #region Transparency

        private void PrepareTransparentObject(TransparentOriginalState state, bool disableRaycaster)
        {
            var canvas = state.canvas;
            if (!canvas)
            {
                canvas = state.gameObject.AddComponent<Canvas>();
            }

            canvas.overrideSorting = true;
            canvas.sortingOrder = canvasSortOrder;

            var raycaster = state.raycaster;
            if (!raycaster)
            {
                raycaster = state.gameObject.AddComponent<GraphicRaycaster>();
            }

            if (disableRaycaster)
            {
                raycaster.enabled = false;
            }
        }

        private void PrepareTransparentObjects()
        {
            _transparentObjects.Values.ToList().ForEach(state => { PrepareTransparentObject(state, true); });
        }

        private void UnprepareTransparentObject(TransparentOriginalState state)
        {
            try
            {
                // Only components this class added are destroyed: a raycaster that existed before
                // stays, and a Canvas that existed before only gets its sorting restored. The
                // raycaster is handled first because it depends on the Canvas.
                if (!state.raycaster)
                {
                    UnityEngine.Object.Destroy(state.gameObject.GetComponent<GraphicRaycaster>());
                }

                if (state.canvas)
                {
                    state.RestoreCanvasState();
                }
                else
                {
                    UnityEngine.Object.Destroy(state.gameObject.GetComponent<Canvas>());
                }
            }
            catch (Exception e)
            {
                // Logged rather than thrown, so the remaining objects are still restored.
                Debug.LogWarning(e);
            }
        }

        private void UnprepareTransparentObjects()
        {
            _transparentObjects.Values.ToList().ForEach(state =>
            {
                UnprepareTransparentObject(state);
            });
        }

        private IEnumerator WaitForOpen()
        {
            PrepareTransparentObjects();

            var color = image.color;

            var time = Time.time;

            while (Time.time - time < duration)
            {
                // With duration 0.5 and alpha 0.8, the alpha is 0.4 after 0.25 seconds; the loop
                // is skipped entirely when duration is zero or less.
                color.a = Mathf.Lerp(0, alpha, (Time.time - time) / duration);
                image.color = color;
                
                yield return null;
            }

            // Sets the exact target, because the last frame inside the loop stops short of it.
            color.a = alpha;
            image.color = color;

            status = DimStatus.Dimmed;

            OnOpen();
        }

        #endregion

        #region Classes

        private struct TransparentOriginalState
        {
            public Canvas canvas;
            public bool canvasOverrideSorting;
            public int canvasSortingOrder;
            public GameObject gameObject;
            public GraphicRaycaster raycaster;

            public TransparentOriginalState(GameObject gameObject)
            {
                // Gives every field its default, so the struct is fully assigned even when no
                // Canvas is found.
                this = new TransparentOriginalState();

                this.gameObject = gameObject;

                canvas = gameObject.GetComponent<Canvas>();

                if (canvas)
                {
                    canvasOverrideSorting = canvas.overrideSorting;
                    canvasSortingOrder = canvas.sortingOrder;
                }

                raycaster = gameObject.GetComponent<GraphicRaycaster>();
            }

            #region Public

            public void RestoreCanvasState()
            {
                canvas.overrideSorting = canvasOverrideSorting;
                canvas.sortingOrder = canvasSortingOrder;
            }

            #endregion
        }

        #endregion
    }
}
