/*
 * Replays a finished three-addends puzzle: Set decodes the saved answer, and SetValues writes the
 * target result and each offered number into the units, then tints the units the user chose. A
 * right answer tints them True; a wrong one tints them False when three numbers were picked and
 * Select when fewer were. Fewer than three picks also counts as time running out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.ThreeAddends;
using Sysavan.Presentation.HomePage.Home.Questions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Sysavan.MiniGames.ThreeAddends.ThreeAddends;

namespace Sysavan.MiniGames.View
{
    public class ThreeAddendsView : GameView
    {
        public TripleAddendsQuestion QuestionModel => (TripleAddendsQuestion)_questionModel;
        public ColorsThreeAddends Colors;
        /// <summary>
        /// Fewer than three picks means the round ended before a full answer was given.
        /// </summary>
        public override bool TimeIsOver => _answerModel == null || _answerModel.UserAnswers == null ||
                                           _answerModel.UserAnswers.Count < 3;

        [Serializable]
        public class Unit
        {
            private int _value;

            public TextMeshProUGUI Text;
            public Image Image;

            /// <summary>
            /// Setting Value also refreshes the label, so the stored number and the shown text
            /// always match.
            /// </summary>
            public int Value
            {
                get { return _value; }
                set
                {
                    _value = value;
                    Text.text = value.ToString();
                }
            }
        }

        public List<Unit> Units;
        public Unit UnitAnswer;

        private Question _questionModel;
        private Answer _answer;

        public AnswerModel _answerModel;

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;
            _answerModel = String.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<AnswerModel>(answer.serializedAnswer);
            _questionModel = questionModel;
            SetValues();
        }

        private void SetValues()
        {
            UnitAnswer.Value = QuestionModel.result;
            // numbers needs at least Units.Count entries, and each unit takes the number at its
            // own index.
            for (int i = 0; i < Units.Count; i++)
            {
                Units[i].Value = QuestionModel.numbers[i];
            }
            
            TimerView.Instance.TimeIsOver = TimeIsOver;
            if (_answerModel == null || _answerModel.UserAnswers == null)
            {
                return;
            }

            // Units are found by value, so if two units hold the same number, the first one is
            // coloured each time.
            foreach (int userAnswer in _answerModel.UserAnswers)
            {
                if (_answer.rightAnswered)
                {
                    Units.First(x => x.Value == userAnswer).Image.color = Colors.True;
                }
                else
                {
                    // For example, a wrong answer with picks 2, 5, 7 colours them False; with only
                    // 2 and 5 they get Select.
                    if (_answerModel.UserAnswers.Count == 3)
                    {
                        Units.First(x => x.Value == userAnswer).Image.color = Colors.False;
                    }
                    else
                    {
                        Units.First(x => x.Value == userAnswer).Image.color = Colors.Select;
                    }
                }
            }
        }
    }
}
