/*
 * One game round: offered or chosen categories, question payload strings and a separately held
 * question array, ordered by roundNumber.
 */
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;

namespace Sysavan.Domain.Games
{
    public class GameRound : System.IComparable<GameRound>
    {
        public string decryptedQuestions { get; set; }
        public string encryptedQuestions { get; set; }
        public Category[] categories { get; set; } = new Category[] { };
        public GameRoundNumber roundNumber { get; set; }

        private Question[] _questions = new Question[] { };

        public int CompareTo(GameRound other)
        {
            return roundNumber.CompareTo(other.roundNumber);
        }

        public Question[] GetQuestions()
        {
            return _questions;
        }

        public Category? GetSelectedCategory()
        {
            // Only a single-element array counts as selected; an empty or multi-category array
            // returns null.
            if (categories is {Length: 1})
                return categories[0];

            return null;
        }

        public void SetQuestions(Question[] value)
        {
            // Stores the given array reference as it is, and GetQuestions returns that same array.
            _questions = value;
        }

        public void SetSelectedCategory(Category value)
        {
            categories = new[] { value };
        }
    }
}
