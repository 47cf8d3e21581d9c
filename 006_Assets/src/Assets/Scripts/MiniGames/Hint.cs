using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.MiniGames
{
    public class Hint : MonoBehaviour
    {
        public Button Button;
        public TextMeshProUGUI Count;
        public Action onHelp;

        private bool _isActive;
        private int _maximumHintCount;
        private int _usedCount;

        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                Refresh();
            }
        }

        public int MaximumHintCount
        {
            get => _maximumHintCount;
            set
            {
                _maximumHintCount = value;
                _usedCount = 0;
                Refresh();
            }
        }

        private void Awake()
        {
            Button.onClick.AddListener(Use);
        }

        public void Use()
        {
            if (!IsActive || _usedCount >= MaximumHintCount) return;

            _usedCount++;
            Refresh();
            onHelp?.Invoke();
        }

        private void Refresh()
        {
            Button.interactable = IsActive && _usedCount < MaximumHintCount;
            Count.text = (MaximumHintCount - _usedCount).ToString();
        }
    }
}
