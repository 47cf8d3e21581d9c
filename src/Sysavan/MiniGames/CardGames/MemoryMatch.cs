/*
 * A pairs memory game. StartGame lays out one card per entry of placesPictures, gives card i
 * picture placesPictures[i] and starts the Memorize coroutine. Select opens cards two at a time. A
 * mismatched pair ends the round as a loss straight away, while a matching pair is marked Correct
 * and its picture id is recorded. The round is won once the number of recorded ids reaches half
 * the card count, so every picture must appear on exactly two cards. The saved answer holds the
 * matched ids plus the indexes of any cards still open unmatched.
 */
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using static Sysavan.MiniGames.CardGames.MemoryWheel.MemoryWheelButtonState;

namespace Sysavan.MiniGames.CardGames
{
    public class MemoryMatch : CardGame
    {
        private readonly List<int> _ids = new List<int>();
        private readonly List<Card> _openedCards = new List<Card>();

        public MemoryMatchQuestion Model => (MemoryMatchQuestion)QuestionUI.question;

        public override void StartGame()
        {
            base.StartGame();
            CreateCards(Model.placesPictures.Length, Model.x, Model.y, 201, 252);
            for (var i = 0; i < Cards.Count; i++)
                Cards[i].Id = Model.placesPictures[i];
            StartCoroutine(Memorize(Model.timeToShow));
        }

        public override void Select(Card card)
        {
            // Ignores clicks after the round ends and clicks on cards that are already open or
            // resolved.
            if (!IsGameRun || card.State != Active) return;

            card.IsOpen = true;
            card.State = Deactive;
            _openedCards.Add(card);
            // This is the first card of a pair, so the player waits for its partner.
            if (_openedCards.Count < 2)
            {
                AudioPlayer.instance.Play("AudioClick");
                return;
            }

            if (_openedCards[0].Id != _openedCards[1].Id)
            {
                _openedCards.ForEach(x => x.State = Wrong);
                End(false, SerializedAnswer());
                return;
            }

            _openedCards.ForEach(x => x.State = Correct);
            _openedCards.Clear();
            _ids.Add(card.Id);
            // Example: 12 cards make 6 pairs, so the sixth matching id wins and each earlier match
            // only plays a sound.
            if (_ids.Count == Cards.Count / 2)
                End(true, SerializedAnswer());
            else
                AudioPlayer.instance.Play("AudioTrue");
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            End(false, SerializedAnswer());
        }

        protected override void Help()
        {
            // If a card is already open, the hint completes its pair; otherwise it picks a random
            // Active card and opens both cards carrying that picture. The open card is Deactive,
            // so only its partner passes the filter below.
            var id = (_openedCards.FirstOrDefault() ?? ShuffleClass.Shuffle(Cards.Where(x => x.State == Active)).First()).Id;
            foreach (var card in Cards.Where(x => x.Id == id && x.State == Active).ToList())
                Select(card);
        }

        protected override void ResetValues()
        {
            base.ResetValues();
            _ids.Clear();
            _openedCards.Clear();
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }

        /// <summary>
        /// WrongIdexes holds the two mismatched cards after a wrong guess, or the single open card
        /// if time ran out mid-pair.
        /// </summary>
        private string SerializedAnswer() => JsonService.Serialize(new AnswersIdModel
        {
            Ids = _ids.ToList(),
            WrongIdexes = _openedCards.Select(x => x.Index).ToList()
        });
    }
}
