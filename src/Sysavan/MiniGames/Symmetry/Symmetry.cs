/*
 * Runs a grid symmetry puzzle. On start it reads the current SymmetryQuestion, switches on the
 * vertical and horizontal mirrors it lists, flags preset points and answer points, then starts the
 * timer and enables hints. Help and IsGameFinish check whether every answer point has been used;
 * the round ends through Win, or through Lose when time runs out. Both outcomes go through Finish,
 * which sends the coordinates in UserAnswers as JSON to the base class. ResetValues returns all
 * points and mirrors to their blank state.
 */
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.MiniGames.Symmetry
{
    public class Symmetry : Controller
    {
        public List<Point> Points;
        public List<Mirror> VerticalSymmetries;
        public List<Mirror> HorizontalSymmetries;

        public Sprite Default;
        public Sprite True;
        public Sprite False;
        public Sprite Select;

        public List<Point> UserAnswers = new List<Point>();

        /// <summary>
        /// The cast throws if the current question is not a SymmetryQuestion.
        /// </summary>
        public SymmetryQuestion Model => (SymmetryQuestion)QuestionUI.question;

        public override void StartGame()
        {
            base.StartGame();
            SetValues();
            Timer.Beginning(Model.time);
            Hint.IsActive = true;
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            Lose();
        }

        private void SetValues()
        {
            // First throws when no scene object has the requested coordinates. Any such failure is
            // rethrown as an ArgumentNullException that carries both serialized question objects,
            // so the bad coordinates can be found.
            try
            {
                foreach (SymmetryQuestion.RowColumn symmetry in Model.verticalSymmetries)
                    VerticalSymmetries.First(x => x.RowColumn.X == symmetry.x && x.RowColumn.Y == symmetry.y).SetActive(true);

                foreach (SymmetryQuestion.RowColumn symmetry in Model.horizontalSymmetries)
                    HorizontalSymmetries.First(x => x.RowColumn.X == symmetry.x && x.RowColumn.Y == symmetry.y).SetActive(true);

                foreach (SymmetryQuestion.RowColumn point in Model.points)
                    Points.First(x => x.RowColumn.X == point.x && x.RowColumn.Y == point.y).IsDefaultAnswer = true;

                foreach (SymmetryQuestion.RowColumn answer in Model.answers)
                    Points.First(x => x.RowColumn.X == answer.x && x.RowColumn.Y == answer.y).IsAnswer = true;
            }
            catch 
            {
                throw new ArgumentNullException("Symmetry => Model: " + JsonService.Serialize(Model) +
                    "Question: " + JsonService.Serialize(QuestionUI.question));
            }
        }

        protected override void Help()
        {
            // Ordering by a new Guid string shuffles the candidates. Take(2) then yields up to two
            // points, or fewer if fewer remain unused. Preset points are skipped.
            List<Point> helpItems = Points.Where(x => x.IsAnswer && !x.IsUsed && !x.IsDefaultAnswer)
                          .OrderBy(c => Guid.NewGuid().ToString()).Take(2).ToList();

            foreach (var item in helpItems)
                item.SelectByHelp();

            // A hint can use the last remaining answer points, so the end of the game is checked
            // here as well.
            IsGameFinish();
        }

        public void IsGameFinish()
        {
            // The win check fails as soon as any answer point is still unused. A question with no
            // answer points counts as won at once.
            bool win = true;
            foreach (var point in Points)
                if (point.IsAnswer && !point.IsUsed)
                {
                    win = false; break;
                }

            if (win)
                Win();
            else
                AudioPlayer.instance.Play("AudioClick");
        }

        public void Win()
        {
            Finish(true, 1);
            WinMessage();
            AudioPlayer.instance.Play("AudioTrue");
        }

        public void Lose()
        {
            // Missed answer points are shown with the Select sprite before the round closes.
            // Losing uses a 1.5 second closing time, against 1 second for a win.
            foreach (var point in Points)
                if (point.IsAnswer && !point.IsUsed)
                {
                    point.ChangeSprite(Select);
                }

            Finish(false, 1.5f);
        }

        public class AnswerModel : QuestionAnswerModel
        {
            public List<XY> Answers { get; set; }

            public class XY
            {
                public int X { get; set; }
                public int Y { get; set; }
            }
        }

        private void Finish(bool rightAnswered, float closingTime)
        {
            AnswerModel model = new AnswerModel
            {
                Answers = new List<AnswerModel.XY>()
            };

            // Only points collected in UserAnswers are reported. For example, a point with
            // RowColumn (2, 3) becomes {X = 2, Y = 3}.
            foreach (var item in UserAnswers)
            {
                AnswerModel.XY answer = new AnswerModel.XY
                {
                    X = item.RowColumn.X,
                    Y = item.RowColumn.Y
                };

                model.Answers.Add(answer);
            }

            string answerModel = JsonService.Serialize(model);

            Finish(rightAnswered, answerModel, closingTime);
        }

        protected override void ResetValues()
        {
            UserAnswers.Clear();
            // SetValues only ever sets these flags to true, so they must be cleared here.
            // Otherwise answers from the previous question would carry over.
            Points.ForEach(point => { point.IsUsed = false; point.IsDefaultAnswer = false; point.IsAnswer = false;
                point.ChangeSprite(Default); point.ChangeImageScale(new Vector2(1, 1));
                point.Animator.Play("Symmetry_Point_Empty", 0, 0);
                point.Image.gameObject.SetActive(false);
            });
            VerticalSymmetries.ForEach(symmetry => { symmetry.SetActive(false); });
            HorizontalSymmetries.ForEach(symmetry => { symmetry.SetActive(false); });
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }
    }
}
