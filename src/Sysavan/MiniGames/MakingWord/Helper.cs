/*
 * Gives a hint by clearing the current selection and submitting, through
 * MakingWord.CheckIsCorrectWord, a random right word that has not yet been found. It repeats until
 * a submission is accepted.
 */
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Sysavan.MiniGames.MakingWord
{
    public class Helper : MonoBehaviour
    {
        #region Fields
        public MakingWord MakingWord;
        #endregion

        #region Public Methods

        public void Help()
        {
            if (! MakingWord.IsGameRun) return;
            
            LetterHouse.ClearSelectedLetters();

            do
            {

            } while (IsCorrectWord()==false);
            
        }
        #endregion

        #region Private Methods

        private bool IsCorrectWord()
        {
            // Found words are stored in the model's own spelling, so Except removes them by plain
            // string comparison.
            var words = MakingWord.Model.rightWords.Except(MakingWord.userAnswers).ToArray();
            return MakingWord.CheckIsCorrectWord(words[Random.Range(0, words.Length)]);
        }
        #endregion
    }
}
