/*
 * A countdown shown in whole seconds. Beginning loads the time and starts it, and Update subtracts
 * each frame's delta. When the time reaches zero, the timer stops and calls onTimeIsOver once;
 * Stop halts it without that callback. The extra-time button works only while running and only
 * once per round. It needs the helper service to consume an extra-time help and shows an info
 * prompt if that fails. On success it starts the UseExtraTime request, adds ExtraTimeSeconds and
 * disables itself until the next Beginning.
 */
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.MiniGames
{
    public class Timer : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public Button ExtraTimeButton;
        public float ExtraTimeSeconds = 10;
        /// <summary>
        /// Controller.StartGame assigns this callback, replacing the previous game's handler.
        /// </summary>
        public Action onTimeIsOver;

        private float _remainingTime;
        private bool _running;
        private IGameHelperService _gameHelperService;
        private IGameService _gameService;
        private ServiceRunner _serviceRunner;

        [Inject]
        public void InjectServices(ServiceRunner serviceRunner, IGameHelperService gameHelperService, IGameService gameService)
        {
            _serviceRunner = serviceRunner;
            _gameHelperService = gameHelperService;
            _gameService = gameService;
        }

        public void Beginning(float seconds)
        {
            _remainingTime = seconds;
            _running = true;
            ExtraTimeButton.interactable = true;
            Show();
        }

        private void Awake()
        {
            ExtraTimeButton.onClick.AddListener(AddExtraTime);
        }

        private void AddExtraTime()
        {
            if (!_running) return;

            if (!_gameHelperService.ConsumeExtraTimeHelp())
            {
                _serviceRunner.Prompt("سکه کافی نداری", RetryMode.NoRetry, MessageType.Info);
                return;
            }

            // The extra seconds are added right away, without waiting for this request to finish.
            _serviceRunner.Run(_gameService.UseExtraTime(response => { }), false, AsyncTaskPriority.Low).onFinish = () => true;
            _remainingTime += ExtraTimeSeconds;
            ExtraTimeButton.interactable = false;
            Show();
        }

        public void Stop()
        {
            _running = false;
        }

        private void Update()
        {
            if (!_running) return;

            // Clamped at zero so that a long frame cannot leave a negative time.
            _remainingTime = Mathf.Max(0, _remainingTime - Time.deltaTime);
            Show();
            if (_remainingTime > 0) return;

            _running = false;
            // _running is cleared first, so this callback fires only once per countdown.
            onTimeIsOver?.Invoke();
        }

        private void Show()
        {
            // Rounds up: 3.2 seconds left shows 4, 0.01 shows 1, and only exactly zero shows 0.
            Text.text = Mathf.CeilToInt(_remainingTime).ToString();
        }
    }
}
