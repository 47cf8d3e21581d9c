/*
 * Shows queued friendly game requests one at a time as dialog boxes on the home game menu. The
 * queue is the friendlyGameRequests list in the startup service's game data, so removals here
 * change that shared list. PromptRequests checks that nothing is already prompting and that the
 * home page and game menu are showing, then starts WaitForShowRequests as a coroutine. The
 * dialog's callbacks then remove or rotate the head request and, except after accept, prompt the
 * next one. InjectServices must run before prompting, since the coroutine uses the injected
 * container and the request list comes from the startup service.
 */
using Sysavan.Core;
using Sysavan.Domain.Games;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Services;
using Sysavan.Services.Models.Startup.GameData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameMenu
{
    class FriendlyGameRequestHandler
    {
        delegate void OnProcessFriendlyMatchRequest(bool processNextRequest);

        /// <summary>
        /// Set when a non-empty queue starts showing and cleared by the dialog's answer;
        /// PromptRequests returns early while it is true, so only one dialog is open at a time.
        /// </summary>
        public bool isPrompting { get; private set; }

        readonly Action<Game> _onGameCreated;
        DiContainer _diContainer;
        GameMenuUI _gameMenuUI;
        IStartupService _startupService;

        List<GameRequestServiceModel> requests => _startupService.gameData.friendlyGameRequests;

        public FriendlyGameRequestHandler(GameMenuUI gameMenuUI, Action<Game> onGameCreated)
        {
            _gameMenuUI = gameMenuUI;
            _onGameCreated = onGameCreated;
        }

        //Service injections.
        [Inject]
        public void InjectServices(IStartupService startupService, DiContainer diContainer)
        {
            _startupService = startupService;
            _diContainer = diContainer;
        }

        public void PromptRequests(bool delay)
        {
            if (isPrompting)
                return;

            if (HomePageUI.current.GetActiveRootPage() != HomePageUI.current.homeUI)
                return;

            if (!_gameMenuUI.gameObject.activeInHierarchy)
                return;

            // The coroutine runs on the game menu's MonoBehaviour, so it lives and stops with that
            // object.
            _gameMenuUI.StartCoroutine(WaitForShowRequests(delay));
        }

        void ConsumeCurrentRequest()
        {
            isPrompting = false;

            if (requests.Count == 0)
                return;

            requests.RemoveAt(0);
        }

        void ConsumeCurrentRequestAndGoToNext()
        {
            isPrompting = false;

            if (requests.Count == 0)
                return;

            requests.RemoveAt(0);
            PromptRequests(false);
        }

        void SkipCurrentRequestAndGoToNext()
        {
            isPrompting = false;

            if (requests.Count == 0)
            {
                isPrompting = false;
                return;
            }

            // Moves the head request to the back instead of dropping it: with [A, B, C] and A
            // cancelled, the list becomes [B, C, A] and B is shown next.
            var request = requests[0];
            requests.RemoveAt(0);
            requests.Add(request);
            PromptRequests(false);
        }

        IEnumerator WaitForShowRequests(bool delay)
        {
            if (requests.Count == 0)
                yield break;

            isPrompting = true;

            if (_gameMenuUI.stack.Peek() != this)
            {
                yield return new WaitWhile(() => (Page)_gameMenuUI.stack.Peek() != _gameMenuUI);
            }

            if (delay)
            {
                // For a delayed prompt, the whole event system is switched off for one second, so
                // no input reaches the UI before the dialog appears.
                var eventSystem = EventSystem.current;
                eventSystem.gameObject.SetActive(false);
                yield return new WaitForSeconds(1.0f);
                eventSystem.gameObject.SetActive(true);
            }

            var request = requests[0];

            var dialogBox = Core.Dialogs.DialogBoxManager.Get<RequestFriendlyGameDialogBox>("RequestFriendlyGameDialogBox");
            // The dialog comes from DialogBoxManager, so its components are injected here before
            // Open uses them.
            _diContainer.InjectGameObject(dialogBox.gameObject);
            dialogBox.GetComponent<Canvas>().sortingOrder--;

            dialogBox.Open(request.userId, request.displayName, request.avatarPartIds, request.level, request.score);
            // Accept removes the request and hands the created game on without prompting the next
            // one; block and reject remove it and then go on to the next.
            dialogBox.onAcceptDone += (game) =>
            {
                ConsumeCurrentRequest();
                _onGameCreated(game);
            };

            dialogBox.onBlockDone += () =>
            {
                ConsumeCurrentRequestAndGoToNext();
            };

            dialogBox.onRejectDone += () =>
            {
                ConsumeCurrentRequestAndGoToNext();
            };

            dialogBox.onCancel += () =>
            {
                SkipCurrentRequestAndGoToNext();
            };
        }
    }
}
