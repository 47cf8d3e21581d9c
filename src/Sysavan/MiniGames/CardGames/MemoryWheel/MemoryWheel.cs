/*
 * A wheel memory game. Spin first shows primaryPictures on a ring as Deactive cards, then replaces
 * them with the full totalPictures ring as Active cards and starts the timer. The player must pick
 * every picture that was not shown first. A non-answer click marks that card Wrong and loses, and
 * the round is won once every answer id has been clicked. On a loss, the answers still unpicked
 * are shown as Missing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using UnityEngine;
using static Sysavan.MiniGames.CardGames.MemoryWheel.MemoryWheelButtonState;

namespace Sysavan.MiniGames.CardGames.MemoryWheel
{
    public class MemoryWheel : CardGame
    {
        private readonly List<int> _ids = new List<int>();

        public MemoryWheelQuestion Model => (MemoryWheelQuestion)QuestionUI.question;

        /// <summary>
        /// Recomputed on each access. Except yields distinct ids: for total {1,2,3,4,5} and primary
        /// {1,2,3} the answers are {4,5}.
        /// </summary>
        public List<int> Answers => Model.totalPictures.Except(Model.primaryPictures).ToList();

        public override void StartGame()
        {
            base.StartGame();
            StartCoroutine(Spin());
        }

        public override void Select(Card card)
        {
            if (!IsGameRun || card.State != Active) return;

            _ids.Add(card.Id);
            if (!Answers.Contains(card.Id))
            {
                card.State = Wrong;
                Lose();
                return;
            }

            card.State = Correct;
            // Compares against the distinct answer ids, so a picture that appears on several cards
            // needs to be clicked only once.
            if (Answers.All(_ids.Contains))
                End(true, SerializedAnswer());
            else
                AudioPlayer.instance.Play("AudioClick");
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            Lose();
        }

        protected override void Help()
        {
            Select(ShuffleClass.Shuffle(Cards.Where(x => x.State == Active && Answers.Contains(x.Id))).First());
        }

        protected override void ResetValues()
        {
            base.ResetValues();
            _ids.Clear();
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }

        // The wheel of the primary pictures is shown to be memorised, then the wheel of all pictures.
        private IEnumerator Spin()
        {
            Place(Model.primaryPictures, Deactive);
            yield return new WaitForSeconds(Model.timeToShow);
            ClearCards();
            Place(Model.totalPictures, Active);
            Begin(Model.time);
        }

        /// <summary>
        /// Spaces the cards evenly on a circle of radius 220 by rotating (0, 220) about z. With 8
        /// pictures the step is 45 degrees: card 0 sits at (0, 220) and card 2 at (-220, 0).
        /// </summary>
        private void Place(List<int> pictures, MemoryWheelButtonState state)
        {
            for (var i = 0; i < pictures.Count; i++)
            {
                var card = CreateCard(i);
                card.Id = pictures[i];
                card.IsOpen = true;
                card.State = state;
                ((RectTransform)card.transform).anchoredPosition = Quaternion.Euler(0f, 0f, 360f / pictures.Count * i) * new Vector3(0, 220);
            }
        }

        private void Lose()
        {
            foreach (var card in Cards.Where(x => x.State == Active && Answers.Contains(x.Id)))
                card.State = Missing;
            End(false, SerializedAnswer());
        }

        /// <summary>
        /// Ids are stored in click order, including the wrong pick on a loss.
        /// </summary>
        private string SerializedAnswer() => JsonService.Serialize(new AnswerIdModel { Ids = _ids.ToList() });
    }
}
