/*
 * Replays a finished four-choice question: Set stores the answer and the question, decodes the
 * saved JSON answer and shows or hides the report button, then SetValues writes the question and
 * choice texts and marks the options with right or wrong sprites. An empty serialized answer means
 * no choice was made, which TimeIsOver reports and the shared TimerView shows. The report button
 * opens a dialog whose dependencies come from the container received through InjectService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.Multichoices;
using Sysavan.Presentation.HomePage;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Presentation.HomePage.Groups;
using Sysavan.Presentation.HomePage.Home.Questions;
using RTLTMPro;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames.View
{
    public class MultichoiceView : GameView
    {
        public QuadrupleQuestion QuestionModel => (QuadrupleQuestion)_questionModel;
        /// <summary>
        /// True only when no answer model was decoded, which means the saved serialized answer was
        /// null or empty.
        /// </summary>
        public override bool TimeIsOver => _answerModel == null;

        [Serializable]
        public class Option
        {
            public TextMeshProUGUI Text;
            public Image Image;
            public Sprite True;
            public Sprite False;
            public MultipleChoice AnswerKey;

            public bool IsAnswer
            {
                set { Image.sprite = value ? True : False; }
            }
        }

        private Question _questionModel;
        private Answer _answer;
        private Multichoice.AnswerModel _answerModel;

        public TextMeshProUGUI Question;
        public List<Option> Options;
        private DiContainer _diContainer;
        public Button ReportButton;

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;
            _answerModel = String.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<Multichoice.AnswerModel>(answer.serializedAnswer);
            _questionModel = questionModel;
            // The report button is hidden while the active root page is a GroupContainerUI, and
            // SetValues can hide it again.
            ReportButton.gameObject.SetActive(HomePageUI.current.GetActiveRootPage().GetType() != typeof(GroupContainerUI));
            SetValues();
        }

        private void SetValues()
        {
            // A question id of 0 also hides the report button, whatever the page check in Set
            // decided.
            if (QuestionModel.id == 0)
            {
                ReportButton.gameObject.SetActive(false);
            }
            
            Question.text = QuestionModel.question.StripSurrogatePairs();
            // Any character in the U+0600–U+06FF range turns on ForceFix for right-to-left
            // shaping, and otherwise it is turned off, so Question must be an RTLTextMeshPro.
            if (Question.text.Any(c => Regex.IsMatch(c.ToString(), @"^[\u0600-\u06FF]+$")))
            {
                (Question as RTLTextMeshPro).ForceFix = true;
            }
            else
            {
                (Question as RTLTextMeshPro).ForceFix = false;
            }

            // Choices are written by index, so Options needs at least four entries, in A to D
            // order, matching the integer values of the answer key.
            Options[0].Text.text = QuestionModel.choiceA.StripSurrogatePairs();
            Options[1].Text.text = QuestionModel.choiceB.StripSurrogatePairs();
            Options[2].Text.text = QuestionModel.choiceC.StripSurrogatePairs();
            Options[3].Text.text = QuestionModel.choiceD.StripSurrogatePairs();

            TimerView.Instance.TimeIsOver = TimeIsOver;
            // With no answer every option starts as wrong; otherwise only a wrongly chosen option
            // is marked false, and the rest keep their prefab sprites.
            if (TimeIsOver)
            {
                foreach (var option in Options)
                {
                    option.IsAnswer = false;
                }
            }
            else
            {
                if (QuestionModel.answerKey != _answerModel.AnswerKey)
                {
                    Options[(int)_answerModel.AnswerKey].IsAnswer = false;
                }
            }
            
            // The correct option is marked last, so it shows true even if a step above touched it.
            // For example, key B with D chosen: D gets False, then B gets True.
            Options[(int)QuestionModel.answerKey].IsAnswer = true;
        }

        [Inject]
        private void InjectService(DiContainer diContainer) => _diContainer = diContainer;

        /// <summary>
        /// Fetches the dialog, injects its GameObject, opens it for this question's id, then lowers
        /// its canvas sorting order by one.
        /// </summary>
        public void OpenQuestionReportDialogBox()
        {
            var questionReportDialogBox =
                DialogBoxManager.Get<QuestionReportDialogBox>(nameof(QuestionReportDialogBox));
            _diContainer.InjectGameObject(questionReportDialogBox.gameObject);
            questionReportDialogBox.Open(QuestionModel.id);
            var canvas = questionReportDialogBox.GetComponent<Canvas>();
            canvas.sortingOrder -= 1;
        }
    }
}
