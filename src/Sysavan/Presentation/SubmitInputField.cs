/*
 * Pairs a TMP input field with a submit button. The listener added in Awake raises onSubmit with
 * the text, read through StripSurrogatePairs, when validation is off or the text is non-empty;
 * otherwise the click does nothing.
 */
using System;
using Sysavan.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation
{
    public class SubmitInputField : MonoBehaviour
    {
        public TMP_InputField inputField;

        public Button submitButton;

        public event Action<string> onSubmit;

        public bool validation = true;


        #region properties

        private bool _interactable;

        public bool interactable
        {
            get { return _interactable; }

            set
            {
                // One chained assignment sets the button, the field and the cached flag to the
                // same value.
                _interactable =
                    inputField.interactable =
                        submitButton.interactable = value;
            }
        }

        public string text
        {
            get => inputField.text.StripSurrogatePairs();

            set { inputField.text = value.StripSurrogatePairs(); }
        }

        #endregion

        private void Awake()
        {
            submitButton.onClick.AddListener(() =>
            {
                if (!validation ||
                    Validate())
                    onSubmit?.Invoke(text);
            });
        }


        bool Validate()
        {
            var tmp = text;

            return !string.IsNullOrEmpty(tmp) &&
                   tmp.Length > 0;
        }
    }
}
