using Sysavan.Domain.Games.Questions;
using static Sysavan.MiniGames.CardGames.MemoryWheel.MemoryWheelButtonState;

namespace Sysavan.MiniGames.CardGames
{
    public class Dissimilar : CardGame
    {
        public DissimilarQuestion Model => (DissimilarQuestion)QuestionUI.question;

        public override void StartGame()
        {
            base.StartGame();
            CreateCards(Model.placesPictures.Length, Model.x, Model.y, 201, 230);
            for (var i = 0; i < Cards.Count; i++)
            {
                Cards[i].Id = Model.placesPictures[i];
                Cards[i].IsOpen = true;
                Cards[i].State = Active;
            }
            Begin(Model.time);
        }

        public override void Select(Card card)
        {
            if (IsGameRun && card.State == Active)
                Choose(card, Model.answer);
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            Choose(null, Model.answer);
        }

        protected override void Help()
        {
            RemoveWrongCards(Model.answer);
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 1;
        }
    }
}
