/*
 * A grid memory game. StartGame builds x times y cards, puts Model.picture on each index in places
 * and starts the Memorize coroutine. Each click records the card's index. Clicking a card outside
 * places marks it Wrong and loses at once; otherwise the card turns Correct. Every card can be
 * picked only once while Active, and any wrong pick ends the round, so reaching places.Length
 * picks means every target was found, provided places has no duplicates. On a loss, whether from a
 * wrong pick or from the timer, the remaining targets are shown as Missing.
 */
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using static Sysavan.MiniGames.CardGames.MemoryWheel.MemoryWheelButtonState;

namespace Sysavan.MiniGames.CardGames
{
    public class MemoryMatrix : CardGame
    {
        private readonly List<int> _indexes = new List<int>();

        public MemoryMatrixQuestion Model => (MemoryMatrixQuestion)QuestionUI.question;

        public override void StartGame()
        {
            base.StartGame();
            CreateCards(Model.x * Model.y, Model.x, Model.y, 201, 252);
            foreach (var place in Model.places)
                Cards[place].Id = Model.picture;
            StartCoroutine(Memorize(Model.timeToShow));
        }

        public override void Select(Card card)
        {
            if (!IsGameRun || card.State != Active) return;

            _indexes.Add(card.Index);
            // The index is recorded before this check, so a losing answer includes the wrong pick.
            if (!Model.places.Contains(card.Index))
            {
                card.State = Wrong;
                Lose();
                return;
            }

            card.State = Correct;
            if (_indexes.Count == Model.places.Length)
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
            // Picks a random target card that has not been found yet and selects it as if the
            // player clicked it.
            Select(ShuffleClass.Shuffle(Cards.Where(x => x.State == Active && Model.places.Contains(x.Index))).First());
        }

        protected override void ResetValues()
        {
            base.ResetValues();
            _indexes.Clear();
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }

        private void Lose()
        {
            foreach (var card in Cards.Where(x => x.State == Active && Model.places.Contains(x.Index)))
                card.State = Missing;
            End(false, SerializedAnswer());
        }

        /// <summary>
        /// Indexes are stored in click order.
        /// </summary>
        private string SerializedAnswer() => JsonService.Serialize(new AnswersIndexModel { Indexes = _indexes.ToList() });
    }
}
