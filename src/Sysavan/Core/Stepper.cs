/*
 * An integer input with minus and plus buttons; every change clamps to minValue..maxValue,
 * refreshes the text and disables a button at its limit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Sysavan.Core
{
    public class Stepper : MonoBehaviour
    {
        public Button decreaseButton;
        public Button increaseButton;
        public TextMeshProUGUI valueText;
        public int minValue;
        public int maxValue = 100;
        public int step = 1;
        public int defaultValue;
        public UnityEvent onValueChange = new UnityEvent();

        private int _intValue;

        public int intValue
        {
            get => _intValue;
            set
            {
                SetValueSilently(value);
                // Fires even when the clamped value equals the old one.
                onValueChange.Invoke();
            }
        }

        public void SetValueSilently(int value)
        {
            _intValue = Mathf.Clamp(value, minValue, maxValue);
            valueText.text = _intValue.ToString();
            decreaseButton.interactable = _intValue > minValue;
            increaseButton.interactable = _intValue < maxValue;
        }

        private void Awake()
        {
            SetValueSilently(defaultValue);
            decreaseButton.onClick.AddListener(() => intValue -= step);
            // E.g. 0..100 with step 5 at 98: plus gives 103, clamped to 100, and the plus button
            // becomes disabled.
            increaseButton.onClick.AddListener(() => intValue += step);
        }
    }
}
