/*
 * The hint button shared by the mini-games. The active controller sets onHelp and MaximumHintCount
 * and switches IsActive. Use does nothing while inactive or once the limit is reached. Otherwise
 * it asks the helper service to consume a hint and shows an info prompt if that fails. On success
 * it starts the UseHint request with an empty response handler, counts the use, refreshes the
 * button and the remaining-count label, and then calls onHelp so the game applies the hint.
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
                // A new limit clears the used count, so setting it again also restores the full
                // allowance.
                _usedCount = 0;
                Refresh();
            }
        }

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

        private void Awake()
        {
            Button.onClick.AddListener(Use);
        }

        public void Use()
        {
            if (!IsActive || _usedCount >= MaximumHintCount) return;

            if (!_gameHelperService.ConsumeHintHelp())
            {
                _serviceRunner.Prompt("سکه کافی نداری", RetryMode.NoRetry, MessageType.Info);
                return;
            }

            // The hint is counted and applied right away, without waiting for this request to
            // finish.
            _serviceRunner.Run(_gameService.UseHint(response => { }), false, AsyncTaskPriority.Low).onFinish = () => true;
            _usedCount++;
            Refresh();
            onHelp?.Invoke();
        }

        private void Refresh()
        {
            // Example: with a limit of 2, one use shows 1 and the button stays clickable; a second
            // use shows 0 and disables it.
            Button.interactable = IsActive && _usedCount < MaximumHintCount;
            Count.text = (MaximumHintCount - _usedCount).ToString();
        }
    }
}
