/*
 * Gives the player a hint: while a round is running it drops any partial selection and submits a
 * random correct, not-yet-answered word through the table's own word check. The word must match
 * the length of some unused Word slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.MiniGames.WordsTable
{
    public class Helper : MonoBehaviour
    {
        public WordsTable WordsTable;
        void Start()
        {

        }
        public void Help()
        {
            if (!WordsTable.IsGameRun)
                return;
            WordsTable.StopCoroutine();
            // The selection list is static and shared by every LetterHouse, so clearing it here
            // discards any half-drawn selection before the hint is submitted.
            LetterHouse.SelectedLetters.Clear();
            CheckIsCorrectWord();
        }

        private bool CheckIsCorrectWord()
        {
            WordsTable ws = WordsTable;
            List<string> equalWords = ws.Model.rightWords.Except(ws.userAnswers).ToList();
            List<int> lengths = new List<int>();
            foreach (var word in ws.Words.Where(x => !x.IsUsed))
            {
                lengths.Add(word.Length);
            }
            // Keeps only words whose character count equals the Length of an unused slot. For
            // example, with unused slots of lengths 4 and 6, a remaining five-letter word is
            // dropped.
            equalWords = equalWords.Where(x => lengths.Contains(x.ToCharArray().Count())).ToList();
            return ws.CheckIsCorrectWord(equalWords[Random.Range(0, equalWords.Count)]);
        }

    }
}
