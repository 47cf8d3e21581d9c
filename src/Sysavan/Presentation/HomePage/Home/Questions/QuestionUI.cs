/*
 * Hosts a question page in one of three modes and decides whether it may close. Open,
 * OpenAllInViewMode and OpenTutorial store the callbacks and open the page through the private
 * Open. They then hand the category and data to the answer controller, the detail viewer or the
 * tutorial. IsPlaying, set by the chosen mode, blocks CloseQuery. OnClose clears the question
 * state and reports whether the close was forced.
 */
using System;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using UnityEngine;
using Sysavan.Domain.Games.Questions;
using Sysavan.Services;
using Sysavan.MiniGames;
using Sysavan.MiniGames.Tutorial;
using Sysavan.MiniGames.View;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.Questions
{
    public class QuestionUI : Page
    {
        #region Fields

        /// <summary>
        /// Replaced on every open and cleared right after OnClose invokes it.
        /// </summary>
        public Action<bool> onHide;

        public CategoriesController SelectCategory;
        public Tutorial Tutorial;
        public ViewController ViewController;

        public Answer answer { get; private set; }
        public Category category { get; private set; }
        public Difficulty difficulty { get; private set; }
        /// <summary>
        /// True in Answer and Tutorial modes and false in View. While it is true, CloseQuery
        /// returns before the base close logic.
        /// </summary>
        public bool IsPlaying { get; set; }
        public Question question { get; private set; }
        /// <summary>
        /// Null whenever no question is open, because OnClose resets it.
        /// </summary>
        public QuestionViewMode? viewMode { get; private set; }

        /// <summary>
        /// Set only by ForceClose, passed to onHide, and then reset in OnClose.
        /// </summary>
        private bool _forciblyClosed;

        private Action _onSaveAnswer;

        private ITutorialService _tutorialService;

        #endregion
        #region Methods

        /// <summary>
        /// IsPlaying is cleared first because CloseQuery returns early while it is true.
        /// </summary>
        public void ForceClose()
        {
            _forciblyClosed = true;
            IsPlaying = false;
            Close();
        }

        [Inject]
        public void InjectServices(ITutorialService tutorialService)
        {
            _tutorialService = tutorialService;
        }

        public void SaveAnswer()
        {
            // Does nothing after OpenTutorial, which stores a null save callback.
            _onSaveAnswer?.Invoke();
        }

        private void SetQuestion(Difficulty difficulty, Question question, Answer answer, Category category, QuestionViewMode viewMode)
        {
            this.difficulty = difficulty;
            // A null question or answer throws after difficulty has been stored but before any
            // controller is called.
            this.question = question ?? throw new ArgumentNullException("Question->SetQuestion->QuestionUI is null");
            this.answer = answer ?? throw new ArgumentNullException("Answer->SetQuestion->QuestionUI is null");
            this.category = category;

            switch (viewMode)
            {
                case QuestionViewMode.Answer:
                    SelectCategory.SetQuestion(category, viewMode);
                    IsPlaying = true;
                    break;

                case QuestionViewMode.View:
                    ViewController.ShowGameDetails(category, answer, question);
                    IsPlaying = false;
                    break;

                // Tutorial mode does nothing here, because OpenTutorial starts the tutorial
                // through ShowTutorial instead.
                case QuestionViewMode.Tutorial:
                default:
                    break;
            }
        }

        /// <summary>
        /// The multi-question overload never sets the question or answer properties. Its only
        /// caller passes View.
        /// </summary>
        private void SetQuestion(Difficulty difficulty, Question[] questions, Answer[] answers, Category category, QuestionViewMode viewMode)
        {
            this.difficulty = difficulty;
            this.category = category;
            switch (viewMode)
            {
                case QuestionViewMode.Answer:
                    SelectCategory.SetQuestion(category, viewMode);
                    IsPlaying = true;
                    break;

                case QuestionViewMode.View:
                    ViewController.ShowGameDetails(category, answers, questions);
                    IsPlaying = false;
                    break;

                case QuestionViewMode.Tutorial:
                default:
                    break;
            }
        }

        private void ShowTutorial(Category category)
        {
            IsPlaying = true;
            Tutorial.CreateTutorial(category);
        }

        #endregion

        #region Overrides

        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
                return;
            }
        }

        public void Open(IPage parent, Action onSaveAnswer, Action<bool> onHide, Difficulty difficulty, Question question, Answer answer, Category category, QuestionViewMode viewMode)
        {
            this.viewMode = viewMode;

            _forciblyClosed = false;
            Open(parent, onSaveAnswer, onHide);
            SetQuestion(difficulty, question, answer, category, viewMode);
        }

        public void OpenAllInViewMode(IPage parent, Action onSaveAnswer, Action<bool> onHide, Difficulty difficulty, Question[] questions, Answer[] answers, Category category)
        {
            viewMode = QuestionViewMode.View;

            _forciblyClosed = false;
            Open(parent, onSaveAnswer, onHide);
            SetQuestion(difficulty, questions, answers, category, QuestionViewMode.View);
        }

        public void OpenTutorial(IPage parent, Category category, Action<bool> onHide)
        {
            _forciblyClosed = false;
            // The tutorial is marked as seen as soon as it is opened, before it is shown or
            // finished.
            _tutorialService.SetQuestionTutorialAsSeen(category);
            viewMode = QuestionViewMode.Tutorial;
            Open(parent, null, onHide);
            ShowTutorial(category);
        }

        protected override void CloseQuery()
        {
            if (IsPlaying)
                return;

            base.CloseQuery();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
            // This clearing happens before onHide runs, so the callback sees no question, answer
            // or view mode.
            question = null;
            answer = null;
            viewMode = null;

            // onHide is dropped after it runs, so a later close without a new open reports
            // nothing. The forced flag also starts false for the next open.
            onHide?.Invoke(_forciblyClosed);
            onHide = null;
            _forciblyClosed = false;
        }

        /// <summary>
        /// Every public open goes through here. A null onSaveAnswer turns SaveAnswer into a no-op.
        /// </summary>
        private void Open(IPage parent, Action onSaveAnswer, Action<bool> onHide)
        {
            _onSaveAnswer = onSaveAnswer;
            this.onHide = onHide;

            base.Open(parent);
        }

        #endregion
    }
}
