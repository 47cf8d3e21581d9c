/*
 * A clickable cell in the Symmetry game. A click is ignored while the game is not running, once
 * the cell is used, or when it is a default answer. Otherwise the cell marks itself used, joins
 * Symmetry.UserAnswers and shows the True or False sprite. A correct pick then calls
 * Symmetry.IsGameFinish, and a wrong one plays a sound and calls Symmetry.Lose. Symmetry must be
 * assigned before any click.
 */
using System;
using Sysavan.Presentation.Audios;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Sysavan.MiniGames.Symmetry
{
    public class Point : MonoBehaviour, IPointerClickHandler
    {
        [Serializable]
        public class RowColumnClass
        {
            public int X;
            public int Y;
        }

        public RowColumnClass RowColumn;
        public Image Image;
        public Animator Animator;
        public Symmetry Symmetry;

        private bool _isDefaultAnswer;

        public bool IsDefaultAnswer
        {
            get => _isDefaultAnswer;
            set
            {
                _isDefaultAnswer = value;
                // Only true changes the sprite; setting false leaves the image as it is.
                if (value) ChangeSprite(Symmetry.Default);
            }
        }

        public bool IsAnswer { get; set; }
        public bool IsUsed { get; set; }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!Symmetry.IsGameRun || IsUsed || IsDefaultAnswer) return;

            Use(IsAnswer ? Symmetry.True : Symmetry.False);
            if (IsAnswer)
            {
                Symmetry.IsGameFinish();
                return;
            }

            AudioPlayer.instance.Play("AudioFalse");
            Symmetry.Lose();
        }

        public void SelectByHelp()
        {
            // A hint marks the cell as a correct answer without checking IsAnswer and without
            // calling IsGameFinish.
            Use(Symmetry.True);
        }

        public void ChangeSprite(Sprite sprite)
        {
            Image.sprite = sprite;
            Image.gameObject.SetActive(true);
        }

        public void ChangeImageScale(Vector2 scale)
        {
            Image.transform.localScale = scale;
        }

        private void Use(Sprite sprite)
        {
            IsUsed = true;
            // Added before the sprite changes, so UserAnswers already includes this cell when
            // Symmetry.IsGameFinish or Symmetry.Lose runs.
            Symmetry.UserAnswers.Add(this);
            ChangeSprite(sprite);
        }
    }
}
