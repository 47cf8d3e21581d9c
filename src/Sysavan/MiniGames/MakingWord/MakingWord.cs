/*
 * Runs the word-building game. SetValues shuffles the model's characters and places one
 * LetterHouse per slot of the Easy, Normal or Hard layout, chosen by a character count of 4, 5 or
 * 6. Dragging over tiles builds Word, and releasing the mouse anywhere submits it through
 * CheckIsCorrectWord, which compares normalised spellings with the model's right words and the
 * words already found. Each new right word becomes a Word row and an entry in userAnswers; the
 * third one wins, and running out of time loses. The line renderer, the Word text and
 * LetterHouse's static selection are shared with the tiles and the pointer follower.
 */
using System.Collections.Generic;
using System.Linq;
using Sysavan.Core;
using Sysavan.Domain.Enums;
using Sysavan.Domain.Games.Questions;
using TMPro;
using UnityEngine;
using UnityEngine.UI.Extensions;

namespace Sysavan.MiniGames.MakingWord
{
    public class MakingWord : Controller
    {
        #region Fields

        public List<Transform> Easy;
        public List<Transform> Normal;
        public List<Transform> Hard;
        public List<LetterHouse> Letters;
        public List<Word> Words;

        public LetterHouse LetterObject;
        public Word WordObject;

        public Transform LettersParnet;
        public Transform Contents;

        public FollowTouchPosition FollowTouchPosition;

        public UILineRenderer LineRenderer;
        public TextMeshProUGUI Text;
        public TextMeshProUGUI TextMinMax;

        private string _word;

        public Helper Helper;
        #endregion
        #region Properties

        /// <summary>
        /// به جای QuestionUI.question در بازی‌ها استفاده شود تا این نوع مدل بازی نمایش داده شود
        /// </summary>
        public MakeWordQuestion Model => (MakeWordQuestion) QuestionUI.question;

        public string Word
        {
            get => _word;
            set
            {
                _word = value;
                Text.text = _word;
                // The text's parent is shown only while there is a word, so both null and empty
                // hide it.
                Text.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(_word));
            }
        }
        #endregion

        #region Event Functions

        void Update()
        {
            // The button release is caught here rather than on a tile, so releasing outside every
            // tile still submits the word.
            if (Input.GetMouseButtonUp(0))
            {
                PointerUP();
            }
        }
        #endregion

        #region Public Methods
        public bool CheckIsCorrectWord(string word)
        {
            // Both sides pass through the same ApplyWord calls, so spellings that are equal after
            // them count as equal. The model's own spelling is what gets stored.
            var correctWord = Model.rightWords.Where(x => ApplyWord.ApplyCorrectYeKe(
                                                               ApplyWord.ApplyCorrectAAlef(x))
                                                           ==
                                                           ApplyWord.ApplyCorrectYeKe(
                                                               ApplyWord.ApplyCorrectAAlef(word)))
                .FirstOrDefault();

            var userAnswer = userAnswers.Where(x => ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(x))
                                                    ==
                                                    ApplyWord.ApplyCorrectYeKe(ApplyWord.ApplyCorrectAAlef(word))).FirstOrDefault();
            // Runs for right and wrong words alike: the line is emptied and the selected tiles
            // play their release animation.
            ResetLineRendererPoints();
            PlayAnimationSelectedLetters();

            // Accepted only when the word is right and not already found. A repeat plays the back
            // sound and returns false.
            if (correctWord != null && userAnswer == null)
            {
                CorrectWord(correctWord);
                Presentation.Audios.AudioPlayer.instance.Play("AudioTrue");

                return true;
            }
            Presentation.Audios.AudioPlayer.instance.Play("AudioBack");
           
            return false;
        }

        public void Lose()
        {
            Finish(false, SerializedAnswer(),1.5f);
        }

        public void SetLetterAnimation()
        {
            foreach (var letter in Letters)
            {
                letter.gameObject.SetActive(true);
                letter.Animator.Play("GameStartLetter");
            }
        }

        public override void StartGame()
        {
            base.StartGame();
            SetValues();
            Timer.Beginning(Model.time);
            Hint.IsActive = true;
        }

        public void Win()
        {
            Finish(true, SerializedAnswer(), 1f);
            WinMessage ();
        }
        #endregion
        #region Protected Methods

        protected override void Help()
        {
            Helper.Help();

        }

        protected override void ResetValues()
        {
            foreach (var letter in Letters)
            {
                Destroy(letter.gameObject);       
            }  
            foreach (var word in Words)
            {
                Destroy(word.gameObject);       
            } 

            Letters.Clear();
            Words.Clear();
            userAnswers.Clear();

            LetterHouse.ClearSelectedLetters();
            Word = null;
        }
        protected override void SetMaximumHintCount()
        {
            Hint.MaximumHintCount = 2;
        }
        protected void SetValues()
        {
            try
            {
                var transforms = new List<Transform>();
                // The shuffled array replaces the model's characters, so Model.characters keeps
                // the shuffled order from then on.
                Model.characters = ShuffleClass.Shuffle(Model.characters).ToArray();
                // Any other length leaves the slot list empty, so no tiles are made.
                switch (Model.characters.Length)
                {
                    case 4:
                        transforms = Easy;
                        break;
                    case 5:
                        transforms = Normal;
                        break;
                    case 6:
                        transforms = Hard;
                        break;
                }
            
                InstantiateLetters(transforms);
                // The prompt is built from the model's minimum and maximum word lengths, and
                // CorrectWord clears it after the first found word.
                TextMinMax.text = "کلماتی از " + $"{Model.minimumWordLength}" + " تا " + $"{Model.maximumWordLength}" + " حرف وارد کنید ";
            }
            catch
            {
                // Any failure during setup is rethrown with the model and question serialized for
                // diagnosis.
                throw new System.ArgumentNullException("MakingWord => Model: " + JsonService.Serialize(Model) +
                                                       "Question: " + JsonService.Serialize(QuestionUI.question));
            }
        }

        protected override void TimeIsOver()
        {
            base.TimeIsOver();

            // The letters of an unfinished drag get their release animation before the loss.
            if (!string.IsNullOrEmpty(Word))
            {
                PlayAnimationSelectedLetters();
            }
            ResetLineRendererPoints();
            Lose();
        }
        #endregion

        #region Private Methods

        void CheckFinishGame()
        {
            // Example: the third accepted word adds the third row, so Words.Count reaches 3 and
            // Win runs.
            if (Words.Count == 3)
            {
                Win();
            }
        }
        void CorrectWord(string word)
        {
            TextMinMax.text = string.Empty;
            CreateWord(word);
            userAnswers.Add(word);
            CheckFinishGame();
        }

        void CreateWord(string word)
        {
            var _word = Instantiate(WordObject, Contents);
            _word.CreateLetters(word);
            Words.Add(_word);
        }

        void InstantiateLetters(List<Transform> transforms)
        {
            // Slot i gets character i, so a layout must not have more slots than there are
            // characters.
            for (int i = 0; i < transforms.Count; i++)
            {
                Letters.Add(Instantiate(LetterObject, transforms[i].position, Quaternion.identity, LettersParnet));
                Letters.Last().MakingWord = this;
                Letters.Last().FollowTouchPosition = FollowTouchPosition;
                Letters.Last().Char = Model.characters[i];
            }
        }

        void PlayAnimationSelectedLetters()
        {
            LetterHouse.SelectedLetters.ForEach(x => x.Play("Letter_PointerUP"));
        }
        void PointerUP()
        {
            if ( !IsGameRun || string.IsNullOrEmpty(Word) ) return;
            
            CheckIsCorrectWord(Word);

            LetterHouse.ClearSelectedLetters();

            // An empty Word hides the text and makes the next tile start a new line.
            Word = string.Empty;
            
        }

        void ResetLineRendererPoints()
        {
            var points = new List<Vector2>();

            // With no points FollowTouchPosition stops moving the line's end, because it needs at
            // least two.
            LineRenderer.Points = points.ToArray();
        }

        string SerializedAnswer()
        {
            var answer = new AnswerModel
            {
                UserAnswers = userAnswers
            };

            return JsonService.Serialize(answer);
        }
        #endregion
        public class AnswerModel : QuestionAnswerModel
        {
            #region Properties

            public List<string> UserAnswers { get; set; }

            #endregion
        }

        /// <summary>
        /// Kept out of Unity serialization. It holds the found words in the model's spelling and is
        /// cleared in ResetValues.
        /// </summary>
        [System.NonSerialized]
        public List<string> userAnswers = new List<string>();

    }
}
