/*
 * One answer button of Multichoice. Context sets its shown text, and Selected disables the button
 * once the option is picked or eliminated. Select settles the question: a right pick shows the
 * True sprite and animation, while a wrong one shows False on itself and reveals the answer
 * option. Both outcomes end through Finish with this option's AnswerKey serialized.
 */
using System.Linq;
using Sysavan.Domain.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.MiniGames.Multichoices
{
    public class Option : MonoBehaviour
    {
        #region Fields

        public TextMeshProUGUI Text;
        public Image Image;
        public Button Button;
        public Animator Animator;
        private bool _selected;
        private bool _isAnswer;
        private string _context;
        public Multichoice MultiChoice;

        #endregion


        #region Properties

        public MultipleChoice AnswerKey { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                Button.interactable = !_selected;
            }
        }

        public bool IsAnswer
        {
            get => _isAnswer;
            set { _isAnswer = value; }
        }

        public string Context
        {
            get => _context;
            set
            {
                _context = value;
                Text.text = _context;
            }
        }

        #endregion


        #region Public Methods

        public void Select()
        {
            // Ignored when the game is not running or when the hint has already eliminated this
            // option.
            if (! MultiChoice.IsGameRun || this.Selected)
            {
                return;
            }
            
            if (IsAnswer)
            {
                ChangeSprite(MultiChoice.True);
                Animator.Play("True", 0, 0.0f);
                //sound
                Presentation.Audios.AudioPlayer.instance.Play("AudioTrue");
                // A right answer closes after 1 second and a wrong one after 1.5, matching
                // Multichoice's time-out.
                Finish(1f);
            }
            else
            {
                ChangeSprite(MultiChoice.False);
                // Relies on the option flagged IsAnswer by SetValues.
                var trueOption = MultiChoice.Options.Where(x => x.IsAnswer).FirstOrDefault();
                trueOption.ChangeSprite(MultiChoice.True);
                trueOption.Animator.Play("True", 0, 0.0f);
                //sound
                Presentation.Audios.AudioPlayer.instance.Play("AudioFalse");
                Finish(1.5f);
            }
        }

        private void Finish(float closingTime)
        {
            var answer = new Multichoice.AnswerModel
            {
                AnswerKey = AnswerKey
            };

            var serializedAnswer = MultiChoice.JsonService.Serialize(answer);

            // The win flag comes from this option, so the reported key is the one the player
            // picked.
            MultiChoice.Finish(IsAnswer, serializedAnswer, closingTime);
        }

        public void ChangeSprite(Sprite sprite)
        {
            Image.sprite = sprite;
        }

        public void ChangeScale(Vector2 vector)
        {
            gameObject.transform.localScale = vector;
        }

        #endregion
    }
}
