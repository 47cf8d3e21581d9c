/*
 * A toggle showing onState or offState. Clicks flip value through the setter, which raises
 * onValueChanged only on a real change. SetValueSilently updates the visuals without raising it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Core
{
    public class SliderButton : MonoBehaviour
    {
        public Button button;
        public GameObject onState;
        public GameObject offState;

        private bool _value;

        public event Action<bool> onValueChanged;

        public bool value
        {
            get => _value;
            set
            {
                if (_value == value) return;

                SetValueSilently(value);
                onValueChanged?.Invoke(value);
            }
        }

        public void SetValueSilently(bool value)
        {
            _value = value;
            onState.SetActive(value);
            offState.SetActive(!value);
        }

        private void Awake()
        {
            // Syncs both state objects with _value before any click, even if SetValueSilently was
            // never called.
            SetValueSilently(_value);
            button.onClick.AddListener(() => value = !value);
        }
    }
}
