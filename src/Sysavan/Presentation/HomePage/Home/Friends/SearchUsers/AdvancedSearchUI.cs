/*
 * Panel of optional filters for user search: a level range, a score range and a user id. Each
 * filter is parsed from its field on every access. SetDefaultValues empties all five fields, so
 * every filter then reads null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.Friends.SearchUsers
{
    public class AdvancedSearchUI : MonoBehaviour
    {
        public Button closeButton;
        public TMP_InputField levelEndInputField;
        public TMP_InputField levelStartInputField;
        public TMP_InputField scoreEndInputField;
        public TMP_InputField scoreStartInputField;
        public TMP_InputField userIdInputField;

        /// <summary>
        /// Parsed with int.TryParse: "12" gives 12, while "", "abc" or "3000000000" (beyond the int
        /// range) give null.
        /// </summary>
        public int? levelEnd => ParseInt(levelEndInputField);
        public int? levelStart => ParseInt(levelStartInputField);
        public int? scoreEnd => ParseInt(scoreEndInputField);
        public int? scoreStart => ParseInt(scoreStartInputField);
        /// <summary>
        /// Parsed as a long, so an id such as 3000000000, which would fail int parsing, still
        /// succeeds.
        /// </summary>
        public long? userId => long.TryParse(userIdInputField.text, out var value) ? value : (long?) null;

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void SetDefaultValues()
        {
            levelEndInputField.text = levelStartInputField.text = "";
            scoreEndInputField.text = scoreStartInputField.text = "";
            userIdInputField.text = "";
        }

        static int? ParseInt(TMP_InputField inputField)
        {
            return int.TryParse(inputField.text, out var value) ? value : (int?) null;
        }

        void Awake()
        {
            closeButton.onClick.AddListener(Close);
        }
    }
}
