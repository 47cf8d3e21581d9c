/*
 * Shows the won, tied or lost reward popup after a game and, in progressive mode, writes the
 * reward into the account data on close. Open stores the game, picks and fills the popup for the
 * current user's result, calls onShow and opens the page; OnOpen then plays the show animation.
 * Animator events drive _animationStatus: EndShow starts the popup's experience animation. A close
 * request first plays the hide animation, and its EndHide event calls Close again so that the base
 * close finally runs.
 */
using Sysavan.Core;
using Sysavan.Domain.Games;
using Sysavan.Services;
using System;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameReward
{
    public class GameRewardUI : Page
    {
        /// <summary>
        /// Tracks the show and hide animations; CloseQuery acts only in the Showed and Hid states,
        /// so close requests made during Showing or Hiding are ignored.
        /// </summary>
        enum AnimationStatus
        {
            None,
            Showing,
            Showed,
            Hiding,
            Hid
        }

        public GameRewardPopup lostPopup;
        public Action onShow;
        public GameRewardPopup tiedPopup;
        public GameRewardPopup wonPopup;

        IAccountService _accountService;
        AnimationStatus _animationStatus;
        Animator _animator;
        GameRewardPopup _currentPopup;
        Game _game;

        public bool progressiveMode { get; set; }

        public GameRewardType rewardType { get; private set; }

        //Service injections.
        [Inject]
        public void InjectServices(IAccountService accountService)
        {
            _accountService = accountService;
        }

        //Event handling.
        void Awake()
        {
            _animator = GetComponent<Animator>();

            lostPopup.RegisterOkButtonEventHandler(OnOkButtonClick);
            tiedPopup.RegisterOkButtonEventHandler(OnOkButtonClick);
            wonPopup.RegisterOkButtonEventHandler(OnOkButtonClick);
        }

        /// <summary>
        /// Maps rewardType to the animator bool for its popup; any other value throws.
        /// </summary>
        string CreateAnimatorParameter()
        {
            switch (rewardType)
            {
                case GameRewardType.Won:
                    return "ShowWon";

                case GameRewardType.Tied:
                    return "ShowTied";

                case GameRewardType.Lost:
                    return "ShowLost";
            }

            throw new InvalidOperationException("Invalid rewardType");
        }

        void OnAnimationEvent_EndHide()
        {
            _animationStatus = AnimationStatus.Hid;
            Close();
        }

        void OnAnimationEvent_EndShow()
        {
            _animationStatus = AnimationStatus.Showed;
            if (_currentPopup.progressiveMode)
            {
                _currentPopup.StartProgress();
            }
        }

        void OnOkButtonClick()
        {
            Close();
        }

        void PlayShowAnimation(bool show)
        {
            _animator.SetBool(CreateAnimatorParameter(), show);
            _animationStatus = show ? AnimationStatus.Showing : AnimationStatus.Hiding;
        }

        void UpdateUI()
        {
            _currentPopup = null;
            // The current account user's result state selects both the popup and rewardType, and
            // the animator parameter is later built from rewardType.
            switch (_game.GetResult(_accountService.userId).state)
            {
                case ResultState.Won:
                    _currentPopup = wonPopup;
                    rewardType = GameRewardType.Won;
                    break;

                case ResultState.Lost:
                    _currentPopup = lostPopup;
                    rewardType = GameRewardType.Lost;
                    break;

                case ResultState.Tied:
                    _currentPopup = tiedPopup;
                    rewardType = GameRewardType.Tied;
                    break;
            }

            var currentReward = _game.GetCurrentUserReward(_accountService.userId);
            // Progressive mode passes the account's current experience and level so the bar can
            // animate from them; otherwise only the amounts are shown.
            if (progressiveMode)
            {
                _currentPopup.SetAsProgressiveMode(
                    currentReward.coinsReward,
                    currentReward.receivedScore,
                    _accountService.data.experience,
                    currentReward.experienceReward,
                    _accountService.data.level);
            }
            else
            {
                _currentPopup.SetAsNonProgressiveMode(
                    currentReward.coinsReward,
                    currentReward.receivedScore,
                    currentReward.experienceReward);
            }
        }

        public override void OnOpen(bool initial)
        {
            if (initial)
            {
                gameObject.SetActive(true);
                PlayShowAnimation(true);
            }
        }

        public void Open(IPage parent, Game game, bool progressiveMode)
        {
            _game = game;
            this.progressiveMode = progressiveMode;
            UpdateUI();
            // onShow is invoked without a null check, so it has to be assigned before Open.
            onShow();
            Open(parent);
        }

        /// <summary>
        /// A close request is dropped while the popup's experience bar is still animating.
        /// Otherwise the first request starts the hide animation, and the base close runs only
        /// after EndHide has set Hid.
        /// </summary>
        protected override void CloseQuery()
        {
            if (_animationStatus == AnimationStatus.Showed)
            {
                if (_currentPopup.progressiveMode && _currentPopup.playingProgressAnimation)
                    return;

                PlayShowAnimation(false);
            }
            else if (_animationStatus == AnimationStatus.Hid)
            {
                base.CloseQuery();
            }
        }

        protected override void OnClose()
        {
            if (progressiveMode)
            {
                // Coins and score are added to the account, but level and experience are taken
                // from the values the experience bar computed, so any level-up found by the bar is
                // kept.
                var currentReward = _game.GetCurrentUserReward(_accountService.userId);
                _accountService.data.coins += currentReward.coinsReward;
                _accountService.data.level = _currentPopup.experienceBar.newLevel;
                _accountService.data.experience = _currentPopup.experienceBar.newExperience;
                _accountService.data.score += currentReward.receivedScore;
            }

            HomePageUI.current.IsSkippingGameData = false;

            gameObject.SetActive(false);

            base.OnClose();
        }
    }
}
