/*
 * Runs a four-option multiple-choice question. StartGame shuffles the Option list, fills in the
 * question and the four options from the model, flags the answer and starts the timer. Option
 * handles a pick and reports back through Finish, while this class handles time-out, the hint that
 * greys out wrong options, and the reset between rounds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using RTLTMPro;
using TMPro;
using UnityEngine;

namespace Sysavan.MiniGames.Multichoices
{
    public class Multichoice : Controller
    {
        #region Fields

        public QuestionMultichoice Question;
        public List<Option> Options;
        public Sprite Default, True, False;

        #endregion


        #region Properties

        /// <summary>
        /// به جای QuestionUI.question در بازی‌ها استفاده شود تا این نوع مدل بازی نمایش داده شود
        /// </summary>
        public QuadrupleQuestion Model => (QuadrupleQuestion) QuestionUI.question;

        #endregion


        #region MyRegion

        public override void StartGame()
        {
            base.StartGame();
            Hint.IsActive = true;
            Shuffle();
            SetValues();
            Timer.Beginning(Model.time);
        }

        private void Shuffle()
        {
            // Only the list order changes. SetValues then writes choice A into whichever option
            // landed first, so texts move to random places while each text stays paired with its
            // key.
            Options = ShuffleClass.Shuffle(Options).ToList();
        }

        //The questions will be displayed from here
        private void SetValues()
        {
            try
            {
                Question.Context = Model.question.StripSurrogatePairs();
                var text = Question.Context;
                // If any character lies in the Unicode Arabic block U+0600–U+06FF, ForceFix is
                // turned on for the question text; otherwise it is turned off.
                if (text.Any(c => Regex.IsMatch(c.ToString(), "^[\\u0600-\\u06FF]+$")))
                {
                    var rtlQuestion = Question.Text as RTLTextMeshPro;
                    rtlQuestion.ForceFix = true;
                }
                else
                {
                    var rtlQuestion = Question.Text as RTLTextMeshPro;
                    rtlQuestion.ForceFix = false;
                }

                // Indexes 0..3 receive choices A..D and keys A..D. The answer key's integer value,
                // used below as an index, therefore picks the option carrying that choice.
                Options[0].Context = Model.choiceA.StripSurrogatePairs();
                Options[1].Context = Model.choiceB.StripSurrogatePairs();
                Options[2].Context = Model.choiceC.StripSurrogatePairs();
                Options[3].Context = Model.choiceD.StripSurrogatePairs();

                // default
                Options[0].AnswerKey = MultipleChoice.A;
                Options[1].AnswerKey = MultipleChoice.B;
                Options[2].AnswerKey = MultipleChoice.C;
                Options[3].AnswerKey = MultipleChoice.D;
                // answer
                Options[(int) Model.answerKey].IsAnswer = true;
            }
            catch
            {
                // Any failure here is rethrown with the model and question serialized for
                // diagnosis.
                throw new System.ArgumentNullException(
                    "MultiChoice => Model: " + JsonService.Serialize(Model) +
                    " Question: " + JsonService.Serialize(QuestionUI.question));
            }
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();

            // Shows the answer with the True sprite and every other option with False, then
            // finishes as a loss with an empty answer.
            Options.ForEach(option =>
            {
                if (option.IsAnswer)
                {
                    option.ChangeSprite(True);
                    return;
                }

                option.ChangeSprite(False);
            });
            Finish(false, string.Empty, 1.5f);
        }

        protected override void Help()
        {
            // Sound

            Presentation.Audios.AudioPlayer.instance.Play("AudioClick");

            // Two passes, each over a fresh shuffle, grey out and disable the first wrong option
            // not yet selected. With three wrong options one stays; with fewer left, fewer are
            // removed.
            for (var i = 0; i < 2; i++)
            {
                foreach (var option in ShuffleClass.Shuffle(Options).ToList())
                {
                    if (!option.IsAnswer && !option.Selected)
                    {
                        option.ChangeSprite(False);
                        option.Selected = true;
                        break;
                    }

                    
                }
            }
        }

        //Reset Values In Prepare State
        protected override void ResetValues()
        {
            // Clears the answer flag too, because the next shuffle puts the answer elsewhere and a
            // stale flag would mark two options.
            Options.ForEach(option =>
            {
                option.ChangeSprite(Default);
                option.Selected = false;
                option.Animator.Play("DefaultScale", 0, 0.0f);
                option.ChangeScale(new Vector2(1, 1));
                option.IsAnswer = false;
            });
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 1;
        }

        #endregion

        public class AnswerModel
        {
            #region Properties

            public MultipleChoice AnswerKey { get; set; }

            #endregion
        }
    }
}
