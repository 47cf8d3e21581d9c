/*
 * Holds the scene's tutorials behind a static instance that is set in Awake and cleared in
 * OnDestroy. It runs tutorials by id or by reference and forwards each run tutorial's completion
 * through onTutorialCompleted.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Tutorials;
using UnityEngine;

namespace Sysavan.Core.Tutorials
{
    public class TutorialManager : MonoBehaviour
    {
        public Action<Tutorial> onTutorialCompleted;
        
        public Tutorial[] tutorials;

        public static TutorialManager instance { get; private set; }

        public Tutorial currentTutorial { get; set; }


        #region Unity

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            instance = null;
        }

        #endregion


        #region Public

        public Tutorial Get(string id)
        {
            // Case-insensitive id match that returns the first hit, or null when none matches; the
            // id and every tutorial id must be non-null.
            return Array.Find(tutorials, (t) => { return t.id.ToLower() == id.ToLower(); });
        }

        public T Get<T>(string id) where T : Tutorial
        {
            return Get(id) as T;
        }

        public Tutorial Run(string tutorialId)
        {
            return Run(Get(tutorialId));
        }

        public Tutorial Run(Tutorial tutorial)
        {
            // Only a tutorial that actually started becomes current and is subscribed; removing
            // first keeps a single subscription across repeated runs, and currentTutorial is not
            // cleared on completion.
            if (tutorial.Run())
            {
                currentTutorial = tutorial;

                tutorial.onComplete -= OnTutorialCompleted;
                tutorial.onComplete += OnTutorialCompleted;
            }

            return tutorial;
        }

        #endregion


        #region Callbacks

        private void OnTutorialCompleted(Tutorial tutorial)
        {
            tutorial.onComplete -= OnTutorialCompleted;
            onTutorialCompleted?.Invoke(tutorial);
        }

        #endregion
    }
}
