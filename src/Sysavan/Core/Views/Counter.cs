/*
 * Shows an integer in a TextMeshPro label. Setting intValue updates the text and hides the whole
 * object whenever the value is zero or negative.
 */
using TMPro;
using UnityEngine;

namespace Sysavan.Core.Views
{
    public class Counter : MonoBehaviour
    {
        public TextMeshProUGUI text;

        private int _intValue;

        public int intValue
        {
            get => _intValue;
            set
            {
                _intValue = value;
                text.text = value.ToString();
                gameObject.SetActive(value > 0);
            }
        }
    }
}
