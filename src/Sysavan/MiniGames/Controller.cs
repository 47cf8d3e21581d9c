/*
 * Base class for the mini-game controllers. After the shared QuestionUI, Timer and Hint are
 * assigned, StartGame resets the subclass, hides the win panel, points the Timer and Hint
 * callbacks at this controller, sets the hint limit and marks the round as running. A round ends
 * through Finish: it stops the timer and hints, writes the result into QuestionUI.answer, saves
 * it, and after closingDelay seconds closes the question UI and deactivates this object.
 * TimeIsOver only halts play; subclasses override it to record the loss.
 */
using System.Collections;
using Sysavan.Core.Json;
using Sysavan.Presentation.HomePage.Home.Questions;
using UnityEngine;
using Zenject;

namespace Sysavan.MiniGames
{
    public abstract class Controller : MonoBehaviour
    {
        #region Fields

        public GameObject WinMessagePanel;

        #endregion

        #region Properties

        public QuestionUI QuestionUI { get; set; }
        public Timer Timer { get; set; }
        public Hint Hint { get; set; }
        public IJsonService JsonService { get; private set; }
        /// <summary>
        /// Subclasses check this in their Select methods to ignore input outside a running round.
        /// </summary>
        public bool IsGameRun { get; private set; }

        #endregion

        #region Public Methods

        [Inject]
        public void InjectServices(IJsonService jsonService)
        {
            JsonService = jsonService;
        }

        public virtual void StartGame()
        {
            ResetValues();
            WinMessagePanel.SetActive(false);
            // Plain assignment, so the previous game's handlers on the shared Timer and Hint are
            // replaced rather than added to.
            Timer.onTimeIsOver = TimeIsOver;
            Hint.onHelp = Help;
            // The Hint's MaximumHintCount setter also resets the used count, so every round starts
            // with a full hint allowance.
            SetMaximumHintCount();
            IsGameRun = true;
        }

        public void Finish(bool rightAnswered, string serializedAnswer, float closingDelay)
        {
            IsGameRun = false;
            Timer.Stop();
            Hint.IsActive = false;
            QuestionUI.answer.rightAnswered = rightAnswered;
            QuestionUI.answer.serializedAnswer = serializedAnswer;
            QuestionUI.SaveAnswer();
            // The coroutine runs on this object and deactivates it only after the delay, which
            // leaves the result visible until then.
            StartCoroutine(Close(closingDelay));
        }

        #endregion

        #region Protected Methods

        protected virtual void Start()
        {
        }

        protected void WinMessage()
        {
            WinMessagePanel.SetActive(true);
        }

        protected abstract void Help();

        protected abstract void ResetValues();

        protected abstract void SetMaximumHintCount();

        protected virtual void TimeIsOver()
        {
            // Records no answer; each subclass calls Finish or End afterwards with the losing
            // result.
            IsGameRun = false;
            Hint.IsActive = false;
        }

        #endregion

        #region Private Methods

        private IEnumerator Close(float closingDelay)
        {
            yield return new WaitForSeconds(closingDelay);
            QuestionUI.IsPlaying = false;
            QuestionUI.Close();
            gameObject.SetActive(false);
        }

        #endregion
    }
}
