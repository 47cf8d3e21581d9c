/*
 * Fills a replay view for a words-game question with the board letters and the words the player
 * submitted, then pushes the result to the shared timer view.
 */
using System.Collections.Generic;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.HomePage.Home.Questions;
using TMPro;

namespace Sysavan.MiniGames.View
{
    // Replay of the words games (WordsTable, MakingWord): their letters and the words the player found.
    public class WordsView : GameView
    {
        public List<LetterHouseView> Letters;
        public TextMeshProUGUI UserAnswers;

        private Answer _answer;

        /// <summary>
        /// Reports time over for every answer not marked right, whatever the elapsed time.
        /// </summary>
        public override bool TimeIsOver => !_answer.rightAnswered;

        public override void Set(Answer answer, Question questionModel)
        {
            _answer = answer;
            // Any question that is not a WordTableQuestion is cast to MakeWordQuestion, so any
            // other type throws InvalidCastException here.
            var characters = questionModel is WordTableQuestion table ? table.characters : ((MakeWordQuestion)questionModel).characters;
            // With 12 letter views and 9 characters, views 0-8 show characters and views 9-11 are
            // hidden; characters beyond the view count are not shown.
            for (var i = 0; i < Letters.Count; i++)
            {
                Letters[i].gameObject.SetActive(i < characters.Length);
                if (i < characters.Length)
                    Letters[i].Char = characters[i];
            }

            // A null or empty serialized answer means no words, which gives an empty text.
            var words = string.IsNullOrEmpty(answer.serializedAnswer) ? new List<string>()
                : _jsonService.Deserialize<WordsTable.WordsTable.AnswerModel>(answer.serializedAnswer).UserAnswers;
            UserAnswers.text = string.Join("، ", words);
            TimerView.Instance.TimeIsOver = TimeIsOver;
        }
    }
}
