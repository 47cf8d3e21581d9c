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
            return MakingWord.CheckIsCorrectWord(MakingWord.Model.rightWords[Random.Range(0, MakingWord.Model.rightWords.Length)]);
        }
        #endregion
    }
}
