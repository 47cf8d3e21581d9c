/*
 * Runs the letter-grid word game. StartGame fills each LetterHouse with a character from the
 * question, creates one Word slot per entry of wordsLength and starts the timer. A left mouse
 * release hands the word currently traced in the static LetterHouse state to CheckIsCorrectWord. A
 * traced word that matches an unused right word and has a free slot of its length fills that slot,
 * flashes the letters with the True sprite and may trigger Win; anything else flashes False. A
 * timeout or the last filled slot ends the game through Finish, with the found words serialised as
 * JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sysavan.MiniGames.CardGames;
using Sysavan.Domain.Games.Questions;
using Sysavan.Presentation.Audios;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Sysavan.MiniGames.WordsTable
{
    public class WordsTable : Controller
    {
        /// <summary>
        /// NonSerialized keeps Unity from saving this public list with the scene or prefab.
        /// </summary>
        [NonSerialized]
		public List<string> userAnswers = new List<string>();
        public Helper Helper;
        public List<LetterHouse> LettersHouses;
        public List<Word> Words;
        public Word WordObject;
        public Transform WordsParent;
        public SpriteWordsTable Sprites;

        public WordTableQuestion Model => (WordTableQuestion)QuestionUI.question;
        private Coroutine coroutine;

        /// <summary>
        /// Polled every frame, so a left-button release anywhere on screen ends the current trace.
        /// </summary>
        private void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                PointerUP();
            }
        }

        public void PointerUP()
        {
            if (!IsGameRun || string.IsNullOrEmpty(LetterHouse.Word))
            {
                return;
            }

            CheckIsCorrectWord(LetterHouse.Word);
        }

        public override void StartGame()
        {
            base.StartGame();
            SetValues();
            Timer.Beginning(Model.time);
            Hint.IsActive = true;
        }

        private void SetValues()
        {
            // Throws if characters is shorter than LettersHouses. Any exception here is replaced
            // by an ArgumentNullException carrying the serialised model and question, without the
            // original as inner exception.
            try
            {
                for (int i = 0; i < LettersHouses.Count; i++)
                {
                    LettersHouses[i].Letter.Char = Model.characters[i];
                }

                foreach (int wordLength in Model.wordsLength)
                {
                    Words.Add(Instantiate(WordObject, WordsParent));
                    Words.LastOrDefault().Length = wordLength;
                }
            }
            catch
            {
                throw new ArgumentNullException("WordsTable => Model: " + JsonService.Serialize(Model)
                    + "Question: " + JsonService.Serialize(QuestionUI.question));
            }
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();
            // A trace still in progress at timeout is flashed as wrong before the loss.
            if (!string.IsNullOrEmpty(LetterHouse.Word))
            {
                IncorrectUserAnswer();
            }
            Lose();
        }

        protected override void Help()
        {
            Helper.Help();
        }

        protected override void ResetValues()
        {
            foreach (var letter in LettersHouses)
            {
                letter.ChangeSprite(Sprites.Default);
            }

            // LetterHouse state is static, so it must be cleared here or the next round starts
            // with the old trace.
            LetterHouse.Word = null;
            LetterHouse.HandMovementDirection = null;
            LetterHouse.SelectedLetters.Clear();

            foreach (var word in Words)
            {
                Destroy(word.gameObject);
            }

            Words.Clear();
            userAnswers.Clear();
        }

        public bool CheckIsCorrectWord(string word)
        {
            // Cleared first so that a later mouse release does not check the same trace again.
            LetterHouse.Word = null;

            // Both sides pass through ApplyCorrectAAlef and then ApplyCorrectYeKe before they are
            // compared. The model's spelling, not the typed one, is what gets stored.
            string selectedWord = Model.rightWords.FirstOrDefault(x =>
                ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(x))
                    == ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(word)));
            if (selectedWord != null)
            {
                if(ExistInUserAnswer(selectedWord))
                {
                    return false;
                }

                List <char> characters = word.ToCharArray().ToList();
                // The slot is matched on the typed word's length. With wordsLength [3,4,4], the
                // first four-letter word takes one 4 slot, a second takes the other, and a third
                // finds none.
                Word wordObject = Words.Where(x => x.Length == characters.Count && !x.IsUsed).FirstOrDefault();
                
                if (wordObject!=null)
                {
                    CorrectUserAnswer(selectedWord);
                    return true;
                }
                else
                {
                    IncorrectUserAnswer();
                    return false;
                }
            }
            else
            {
                IncorrectUserAnswer();
                return false;
            }
        }

        /// <summary>
        /// Returns true and plays the wrong-answer feedback when an equivalent word was already
        /// found.
        /// </summary>
        private bool ExistInUserAnswer(string word)
        {
            string selectedWord = userAnswers.FirstOrDefault(x =>
                ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(x))
                    == ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(word)));
            if (selectedWord == null) return false;
            IncorrectUserAnswer();
            return true;
        }

        private void CorrectUserAnswer(string word)
        {
            userAnswers.Add(word);
            // Only the latest coroutine is kept, so StopCoroutine can cancel just that one.
            coroutine= StartCoroutine(ChangeColorSelectedLetters(Sprites.True));
            CreateLettersWord(word);
            AudioPlayer.instance.Play("AudioTrue");
            CheckFinishGame();
        }

        private void IncorrectUserAnswer()
        {
            coroutine= StartCoroutine(ChangeColorSelectedLetters(Sprites.False));
            AudioPlayer.instance.Play("AudioBack");
        }

        private void CreateLettersWord(string word)
        {
            List<char> characters = word.ToCharArray().ToList();
            Word wordObject = Words.Where(x => x.Length == characters.Count && !x.IsUsed).FirstOrDefault();
            wordObject.WordString = word;
            wordObject.IsUsed = true;
        }

        /// <summary>
        /// Example: with three slots, Win fires after the third distinct correct word.
        /// </summary>
        private void CheckFinishGame()
        {
            if (userAnswers.Count != Words.Count) return;
            Win();
        }

        private IEnumerator ChangeColorSelectedLetters(Sprite sprite)
        {
            LetterHouse.SelectedLetters.ForEach(x =>  x.ChangeSprite(sprite));

            yield return new WaitForSeconds(0.5f);

            LetterHouse.SelectedLetters.ForEach(x => x.ChangeSprite(Sprites.Default));
        }

        /// <summary>
        /// This parameterless overload resets the selected letters at once. Unity's
        /// StopCoroutine(Coroutine) then cancels the pending reset.
        /// </summary>
        public void StopCoroutine()
        {
            LetterHouse.SelectedLetters.ForEach(x => x.ChangeSprite(Sprites.Default));
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
        }

        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }

        public class AnswerModel : QuestionAnswerModel
        {
            public List<string> UserAnswers { get; set; }
        }

        public void Win()
        {
            WinMessage();
            Finish(true, SerializedAnswer(), 1f);
        }

        public void Lose()
        {
            Finish(false, SerializedAnswer(), 1.5f);
        }

        private string SerializedAnswer()
        {
            var userAnswer = new AnswerModel { UserAnswers = userAnswers };
            return JsonService.Serialize(userAnswer);
        }
    }
}
