/*
 * Shows one of five coloured buttons for the game's state, and a friendly-game button once a game
 * is won, lost or tied against an existing competitor. Initialize sets the mode and binds one
 * shared action to all five buttons, so the caller has to check the mode itself. SetMode hides the
 * previous mode's button, shows and labels the new one, and toggles the friendly-game button.
 */
using System;
using Sysavan.Domain.Games;
using Sysavan.Presentation.Audios;
using Sysavan.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

using static Sysavan.Presentation.HomePage.Home.GameStatus.StatusButton.Mode;


namespace Sysavan.Presentation.HomePage.Home.GameStatus
{
    public class StatusButton : MonoBehaviour
    {
        public enum Mode
        {
            Play,
            CompetitorTurn,
            Won,
            Lost,
            Tied
        }

        /// <summary>
        /// Because Button and TextMeshProUGUI are reference types, the struct copies returned by
        /// GetButtonView still change the real scene objects.
        /// </summary>
        [Serializable]
        public struct ButtonView
        {
            public Button button;
            public Color color;
            public TextMeshProUGUI text;

            /// <summary>
            /// The stored colour is applied only when the button is shown.
            /// </summary>
            public void SetActive(bool value)
            {
                button.gameObject.SetActive(value);
                if (value) button.targetGraphic.color = color;
            }

            /// <summary>
            /// Removing the old listeners first keeps repeated Initialize calls from stacking
            /// handlers. The click sound plays after the action runs.
            /// </summary>
            public void SetOnClickListener(Action onClick)
            {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    onClick();
                    AudioPlayer.instance.Play("AudioClick");
                });
            }
        }

        public ButtonView competitorTurnButtonView;
        public Button friendlyGameButtonView;
        public ButtonView lostButtonView;

        public Action onClick;
        public ButtonView playButtonView;
        public ButtonView tiedButtonView;
        public ButtonView wonButtonView;

        public Mode mode { get; private set; }

        private IAccountService _accountService;

        public void Initialize(Mode mode, Game game, Action onClick, Action onFriendlyGameButtonClick)
        {
            SetMode(mode, game);

            this.onClick = onClick;

            competitorTurnButtonView.SetOnClickListener(onClick);
            lostButtonView.SetOnClickListener(onClick);
            playButtonView.SetOnClickListener(onClick);
            tiedButtonView.SetOnClickListener(onClick);
            wonButtonView.SetOnClickListener(onClick);

            friendlyGameButtonView.onClick.RemoveAllListeners();
            friendlyGameButtonView.onClick.AddListener(() => { onFriendlyGameButtonClick(); });
        }

        [Inject]
        public void InjectServices(IAccountService accountService)
        {
            _accountService = accountService;
        }

        /// <summary>
        /// Hides the button of the current mode first. The field starts as Play, the enum's default
        /// value. For example, going from Play to Won hides the play button, shows the won button
        /// in its colour, and shows the friendly-game button only if GetCompetitor finds a
        /// competitor. InjectServices must have run before any finished-game mode is set.
        /// </summary>
        public void SetMode(Mode value, Game game)
        {
            GetButtonView(mode).SetActive(false);

            mode = value;

            var newButtonView = GetButtonView(mode);
            newButtonView.SetActive(true);
            switch (value)
            {
                case Play:
                    newButtonView.text.text = "بازی کن";
                    friendlyGameButtonView.gameObject.SetActive(false);
                    break;
                case CompetitorTurn:
                    newButtonView.text.text = "نوبت حریفه";
                    friendlyGameButtonView.gameObject.SetActive(false);
                    break;
                case Won:
                    newButtonView.text.text = "بردی";
                    friendlyGameButtonView.gameObject.SetActive(game.GetCompetitor(_accountService.userId) != null);
                    break;
                case Lost:
                    newButtonView.text.text = "باختی";
                    friendlyGameButtonView.gameObject.SetActive(game.GetCompetitor(_accountService.userId) != null);
                    break;
                case Tied:
                    newButtonView.text.text = "مساوی";
                    friendlyGameButtonView.gameObject.SetActive(game.GetCompetitor(_accountService.userId) != null);
                    break;
            }
        }

        /// <summary>
        /// Any value outside the five modes throws an ArgumentException.
        /// </summary>
        private ButtonView GetButtonView(Mode mode)
        {
            switch (mode)
            {
                case Play:
                    return playButtonView;
                case CompetitorTurn:
                    return competitorTurnButtonView;
                case Won:
                    return wonButtonView;
                case Lost:
                    return lostButtonView;
                case Tied:
                    return tiedButtonView;
                default: throw new ArgumentException();
            }
        }
    }
}
