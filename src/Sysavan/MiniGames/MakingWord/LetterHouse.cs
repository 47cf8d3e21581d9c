/*
 * Handles one letter tile of the word game. While the game runs, entering an unselected tile
 * appends its character to MakingWord.Word, marks it selected, records it in a static list shared
 * by all tiles and extends the line through its position. The static list keeps the selection
 * order, so MakingWord can replay animations on those tiles and ClearSelectedLetters can release
 * every tile at once.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Sysavan.MiniGames.MakingWord
{
    public class LetterHouse : MonoBehaviour

    {
        #region Fields

        public TextMeshProUGUI Text;
        public Animator Animator;
        static List<LetterHouse> selectedLetters = new List<LetterHouse>();
        private char _char;
        #endregion
        #region Properties

        public MakingWord MakingWord { get; set; }
        public FollowTouchPosition FollowTouchPosition { get; set; }

        public char Char
        {
            get => _char;
            set
            {
                _char = value;
                Text.text = _char.ToString();
            }
        }

        public bool Selected { get; set; }

        #endregion
        #region Public Methods

        public void PointerEnter()
        {
            if ( !MakingWord.IsGameRun)return;
            
            if (!Selected)
            {
                AddToLettersWord();
            }
        }
        #endregion

        #region Private Methods

        public static List<LetterHouse> SelectedLetters
        {
            get => selectedLetters;
            set => selectedLetters = value;
        }

        public void AddToLettersWord()
        {
            Play("Letter_PointerEnter");
            // Must run before Word is extended, because SetLineRenderer treats an empty Word as
            // the first letter.
            SetLineRenderer();

            MakingWord.Word += Char.ToString();
            Selected = true;
            selectedLetters.Add(this);
        }

        private void SetLineRenderer()
        {
            // Example: the first letter gives [L1, F]. The second letter turns F into L2 and
            // appends F, giving [L1, L2, F], where F is the follower's point that tracks the
            // pointer.
            if (string.IsNullOrEmpty(MakingWord.Word))
            {
                var localPositions = new List<Vector2>();
                
                localPositions.Add(gameObject.GetComponent<RectTransform>().anchoredPosition);
                localPositions.Add(FollowTouchPosition.RectTransform.anchoredPosition);
                MakingWord.LineRenderer.Points = localPositions.ToArray();
            }
            else
            {
                var localPositions = new List<Vector2>();
                foreach (var point in MakingWord.LineRenderer.Points)
                {
                    localPositions.Add(point);
                }
            
                localPositions[localPositions.Count - 1] = gameObject.GetComponent<RectTransform>().anchoredPosition;
                localPositions.Add(FollowTouchPosition.RectTransform.anchoredPosition);
            
                MakingWord.LineRenderer.Points = localPositions.ToArray();

            }
        }

        public void RemoveFromLettersWord()
        {
            Play("Letter_PointerUP");
            // Word must not be empty, because Remove with index −1 throws on an empty string.
            MakingWord.Word = MakingWord.Word.Remove(MakingWord.Word.Length - 1);
            selectedLetters.Remove(this);
        }

        public void Incorrect()
        {
            Play("Letter_PointerUP");
        }

        public void Play(string animation)
        {
            Animator.Play(animation, 0, 0.0f);

        }

        public static void ClearSelectedLetters()
        {
            // Unmarking the tiles before clearing the list lets each one be picked again in the
            // next word.
            foreach (var letter in selectedLetters)
            {
                letter.Selected = false;
            }
            selectedLetters.Clear();
        }
        #endregion
    }
}
