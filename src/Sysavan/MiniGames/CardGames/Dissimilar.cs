/*
 * Supplies PickCardGame with the picture places, x, y and answer of the current
 * DissimilarQuestion; the cast throws for any other question type.
 */
using Sysavan.Domain.Games.Questions;

namespace Sysavan.MiniGames.CardGames
{
    public class Dissimilar : PickCardGame
    {
        public DissimilarQuestion Model => (DissimilarQuestion)QuestionUI.question;

        protected override (int[] placesPictures, int x, int y, int answer) Pick => (Model.placesPictures, Model.x, Model.y, Model.answer);
    }
}
