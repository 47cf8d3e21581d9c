using System;
using TMPro;
using UnityEngine;

namespace Sysavan.MiniGames
{
    public class Timer : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public Action onTimeIsOver;

        private float _remainingTime;
        private bool _running;

        public void Beginning(float seconds)
        {
            _remainingTime = seconds;
            _running = true;
            Show();
        }

        public void Stop()
        {
            _running = false;
        }

        private void Update()
        {
            if (!_running) return;

            _remainingTime = Mathf.Max(0, _remainingTime - Time.deltaTime);
            Show();
            if (_remainingTime > 0) return;

            _running = false;
            onTimeIsOver?.Invoke();
        }

        private void Show()
        {
            Text.text = Mathf.CeilToInt(_remainingTime).ToString();
        }
    }
}
