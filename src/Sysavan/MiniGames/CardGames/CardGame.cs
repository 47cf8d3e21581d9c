/*
 * Base for card mini-games laid out on a grid. Cards are instantiated into a GridLayoutGroup whose
 * cell size CardSize fits to the page, and they are kept in Cards and driven through the shared
 * states Active, Deactive, Correct, Missing and Wrong. Subclasses call CreateCards, optionally
 * Memorize, and then Begin to start the timer and hint; Choose settles a single pick by marking
 * every card and passing the result to End. PickCardGame lays the question's pictures out open and
 * reads the answer from its Pick tuple for taps, time-out and the hint.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Presentation.Audios;
using UnityEngine;
using UnityEngine.UI;
using static Sysavan.MiniGames.CardGames.MemoryWheel.MemoryWheelButtonState;

namespace Sysavan.MiniGames.CardGames
{
    public abstract class CardGame : Controller
    {
        public Card CardObject;
        public Transform CardsParent;
        public GridLayoutGroup Grid;
        public GameObject Page;

        protected readonly List<Card> Cards = new List<Card>();

        protected override void Start()
        {
            base.Start();
        }

        public abstract void Select(Card card);

        /// <summary>
        /// Sets the column count to x and takes the cell size from CardSize, which keeps the base
        /// width×height when an x-by-y grid with spacing fits the page and shrinks it
        /// proportionally otherwise. It then creates count cards with indexes 0..count-1.
        /// </summary>
        protected void CreateCards(int count, int x, int y, float width, float height)
        {
            Grid.constraintCount = x;
            var sizes = new CardSize().GetSize(width, height, x, y, Grid.spacing.x, Grid.spacing.y, Page);
            Grid.cellSize = new Vector2(sizes[CardSize.keyWidth], sizes[CardSize.keyHeight]);
            for (var i = 0; i < count; i++)
                CreateCard(i);
        }

        protected Card CreateCard(int index)
        {
            var card = Instantiate(CardObject, CardsParent);
            card.name = "Card" + index;
            card.CardGame = this;
            card.Index = index;
            Cards.Add(card);
            return card;
        }

        protected void ClearCards()
        {
            Cards.ForEach(card => Destroy(card.gameObject));
            Cards.Clear();
        }

        // The cards are shown to be memorised, then turned over; the timer starts then.
        protected IEnumerator Memorize(float timeToShow)
        {
            Cards.ForEach(card => { card.IsOpen = true; card.State = Deactive; });
            yield return new WaitForSeconds(timeToShow);
            Cards.ForEach(card => { card.IsOpen = false; card.State = Active; });
            Begin(QuestionUI.question.time);
        }

        protected void Begin(float time)
        {
            Timer.Beginning(time);
            Hint.IsActive = true;
        }

        // One pick among open cards (Dissimilar, Maximum); no pick when the time is over.
        protected void Choose(Card card, int answer)
        {
            var right = card != null && card.Id == answer;
            // Example: the answer is 7 and the player taps a card with Id 3, so cards with Id 7
            // become Missing, the tapped card becomes Wrong and all others become Deactive. Had
            // the tap been on an Id 7 card, those cards would become Correct. No card is left
            // Active, so later taps are ignored.
            Cards.ForEach(x => x.State = x.Id == answer ? right ? Correct : Missing : x == card ? Wrong : Deactive);
            // On time-out card is null, so the answer string is empty rather than a serialized
            // index.
            End(right, card == null ? string.Empty : JsonService.Serialize(new AnswerModel { Index = card.Index }));
        }

        // The game's end: its sound, the win message and the answer handed back.
        protected void End(bool won, string answer)
        {
            if (won)
                WinMessage();
            AudioPlayer.instance.Play(won ? "AudioTrue" : "AudioFalse");
            Finish(won, answer, won ? 1f : 1.5f);
        }

        protected void RemoveWrongCards(int answer)
        {
            AudioPlayer.instance.Play("AudioClick");
            var wrongCards = Cards.Where(x => x.Id != answer && x.State == Active).ToList();
            // Deactivates half of the still-active wrong cards, rounded down: 5 give 2 and 1 gives
            // none. Cards carrying the answer's Id are never touched.
            foreach (var card in ShuffleClass.Shuffle(wrongCards).Take(wrongCards.Count / 2))
                card.State = Deactive;
        }

        protected override void ResetValues()
        {
            // Stopping coroutines first keeps a pending Memorize from reopening cards and
            // restarting the timer after they are destroyed.
            StopAllCoroutines();
            ClearCards();
        }

        public class AnswerModel : QuestionAnswerModel
        {
            #region Properties

            public int Index { get; set; }

            #endregion
        }

        public class AnswersIndexModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Indexes { get; set; }

            #endregion
        }

        public class AnswersIdModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Ids { get; set; }
            public List<int> WrongIdexes { get; set; }

            #endregion
        }

        public class AnswerIdModel : QuestionAnswerModel
        {
            #region Properties

            public List<int> Ids { get; set; }

            #endregion
        }
    }

    // One pick among the question's pictures, all open in their places (Dissimilar, Maximum).
    public abstract class PickCardGame : CardGame
    {
        /// <summary>
        /// Read afresh at each use. placesPictures[i] is the picture Id for place i, x and y are
        /// the grid's columns and rows, and answer is the winning Id. It must stay the same through
        /// a game so that card Ids and the answer agree.
        /// </summary>
        protected abstract (int[] placesPictures, int x, int y, int answer) Pick { get; }

        public override void StartGame()
        {
            base.StartGame();
            CreateCards(Pick.placesPictures.Length, Pick.x, Pick.y, 201, 230);
            for (var i = 0; i < Cards.Count; i++)
            {
                Cards[i].Id = Pick.placesPictures[i];
                Cards[i].IsOpen = true;
                Cards[i].State = Active;
            }
            Begin(QuestionUI.question.time);
        }

        public override void Select(Card card)
        {
            if (IsGameRun && card.State == Active)
                Choose(card, Pick.answer);
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            Choose(null, Pick.answer);
        }

        protected override void Help()
        {
            RemoveWrongCards(Pick.answer);
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 1;
        }
    }
}
