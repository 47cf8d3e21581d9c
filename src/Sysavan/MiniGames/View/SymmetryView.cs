/*
 * Replays a finished symmetry puzzle: Set decodes the saved answer, then SetValues turns on the
 * question's vertical and horizontal mirrors, marks the given points and colours the answer cells.
 * Mirrors and cells are matched to question coordinates with First, so every coordinate needs a
 * matching element in the serialized lists. A right answer shows every expected cell as right; a
 * wrong one shows each user pick as right or wrong and flags the expected cells the user missed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.MiniGames.Symmetry;
using Sysavan.Presentation.HomePage.Home.Questions;
using static Sysavan.Domain.Games.Questions.SymmetryQuestion;
using static Sysavan.MiniGames.Symmetry.Symmetry;

namespace Sysavan.MiniGames.View
{
    public class SymmetryView : GameView
    {
        public SymmetryQuestion QuestionModel => (SymmetryQuestion)_questionModel;
        /// <summary>
        /// Counts as timed out when nothing was saved, when the pick list is empty, or when the
        /// number of picks differs from the expected count but every pick is correct. For example,
        /// with 4 expected cells, 2 correct picks give true, while 2 picks with one wrong give
        /// false.
        /// </summary>
        public override bool TimeIsOver => _answerModel == null ||
                                           _answerModel.Answers == null || _answerModel.Answers.Count == 0 ||
                                           (QuestionModel.answers.Length != _answerModel.Answers.Count && RightAnswered());

        private Question _questionModel;
        public List<Mirror> VerticalSymmetries;
        public List<Mirror> HorizontalSymmetries;
        public List<PointView> Points;
        private Answer _answer;
        
        public Symmetry.Symmetry.AnswerModel _answerModel;

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;
            _answerModel = String.IsNullOrEmpty(answer.serializedAnswer) ? null : _jsonService.Deserialize<Symmetry.Symmetry.AnswerModel>(answer.serializedAnswer);
            _questionModel = questionModel;

            SetValues();
        }

        private void SetValues()
        {
            // The timer flag is set before drawing, so it reflects the answer even when the method
            // returns early below.
            TimerView.Instance.TimeIsOver = TimeIsOver;
            foreach (SymmetryQuestion.RowColumn symmetry in QuestionModel.verticalSymmetries)
            {
                // First throws InvalidOperationException when no mirror has these coordinates.
                VerticalSymmetries.First(x => x.RowColumn.X == symmetry.x && x.RowColumn.Y == symmetry.y).SetActive(true);
            }
        
            foreach (var symmetry in QuestionModel.horizontalSymmetries)
            {
                HorizontalSymmetries.First(x => x.RowColumn.X == symmetry.x && x.RowColumn.Y == symmetry.y).SetActive(true);
            }

            foreach (var point in QuestionModel.points)
            {
                Points.First(x => x.RowColumn.X == point.x && x.RowColumn.Y == point.y).IsDefaultAnswer = true;
            }

            // Without a saved answer, only the puzzle itself is drawn.
            if (_answerModel == null || _answerModel.Answers == null)
            {
                return;
            }
            
            if (_answer.rightAnswered)
            {
                // Each point comes from answers, so the Any check is always true and every
                // expected cell gets TrueSprite.
                foreach (var point in QuestionModel.answers)
                {
                    Points.First(x => x.RowColumn.X == point.x && x.RowColumn.Y == point.y).IsSelected =
                        QuestionModel.answers.Any(answer => answer.x == point.x && answer.y == point.y);
                }
            }
            else
            {
                // User picks use uppercase X and Y, while question coordinates use lowercase x and
                // y.
                foreach (var point in _answerModel.Answers)
                {
                    Points.First(x => x.RowColumn.X == point.X && x.RowColumn.Y == point.Y).IsSelected =
                        QuestionModel.answers.Any(answer => answer.x == point.X && answer.y == point.Y);
                }

                // Expected cells missing from the user's picks get the NotAnswer sprite. For
                // example, answers (1,2),(3,4) and picks (1,2),(5,5) give (1,2) true, (5,5) false
                // and (3,4) not answered.
                foreach (RowColumn item in QuestionModel.answers.Where(a=> !_answerModel.Answers.Any(am => am.X == a.x && am.Y == a.y)))
                {
                    Points.First(x => x.RowColumn.X == item.x && x.RowColumn.Y == item.y).IsNotAnswer = true;
                }
            }
        }

        /// <summary>
        /// Returns true when every user pick is among the question's answers, and also for an empty
        /// pick list; TimeIsOver calls it only after short-circuit checks that Answers is non-null.
        /// </summary>
        private bool RightAnswered()
        {
            foreach (AnswerModel.XY point in _answerModel.Answers)
            {
                if(!QuestionModel.answers.Any(answer => answer.x == point.X && answer.y == point.Y))
                    return false;
            }

            return true;
        }
    }
}
