/*
 * Shows a found word as a row of Letter objects, one per character, instantiated in order under
 * this object and kept in Letters. Each call appends without clearing, and MakingWord creates a
 * fresh row for each word.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sysavan.MiniGames.WordsTable;

namespace Sysavan.MiniGames.MakingWord
{
    public class Word : MonoBehaviour
    {
        #region Fields
        
        public List<Letter> Letters;
        
        public Letter LetterObject;

        private string _word;
        
        #endregion

        #region Event Functions

        void Start()
        {
        }
        #endregion

        #region Public Methods

        public void CreateLetters(string word)
        {
            _word = word;
            word.ToCharArray().ToList().ForEach(ch =>
            {
                var _letter = Instantiate(LetterObject, gameObject.transform);
                _letter.Char = ch;
                Letters.Add(_letter);
            });
        }
        #endregion
    }
}
