/*
 * Renders one game history row: the opponent's identity, coins, the time elapsed since the game
 * ended, which badges the game type shows, and the result. Set stores the opponent's fields and
 * fills every label. Select reopens those stored fields in a user dialog, but only when the
 * opponent id is known. Zenject injection supplies two things: the unspecified competitor shown
 * when there is no opponent id, and the container used to inject the dialog. Injection must
 * therefore run before Set or Select.
 */
using Sysavan.Core.Views;
using UnityEngine;
using TMPro;
using Sysavan.Presentation.Avatars;
using System;
using Sysavan.Presentation.HomePage.Dialogs;
using Sysavan.Core.Dialogs;
using Sysavan.Services.Infrastructure;
using Sysavan.Domain.Enums;
using Zenject;
using Sysavan.Presentation.Audios;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Statistics.History
{
    public class HistoryItemView : MonoBehaviour, IItemView
    {
        /// <summary>
        /// Groups a row part's container object, its value label and a label whose text color
        /// carries the win, loss or tie color.
        /// </summary>
        [System.Serializable]
        public class Text
        {
            public TextMeshProUGUI Color;

            public GameObject Object;

            public TextMeshProUGUI Value;
        }

        /// <summary>
        /// Fallback id and display name shown when Set receives a null user id.
        /// </summary>
        UnspecifiedCompetitor _unspecifiedCompetitor;
        public TextMeshProUGUI CoinsText;
        public TextMeshProUGUI EndDate;
        public GameObject FriendlyObject;
        public GameObject GoldObject;
        public Text OtherUserPoint;
        public Text Result;
        public GameObject ScoreObject;
        public Color Tie;
        public Text TimeIsUp;

        public UserInfoView userInfoView;
        public Text UserPoint;
        string _avatarPartIds;

        DiContainer _diContainer;
        string _displayName;
        int _level;
        int _score;
        long? _userId;

        /// <summary>
        /// The body is empty, so the given action is neither stored nor invoked.
        /// </summary>
        public void RegisterOnClick(Action onClick)
        {

        }

        public void Select()
        {
            // Rows for an unspecified opponent open no dialog.
            if (!_userId.HasValue) return;

            var userDialogBox = CreateUserDialogBox();
            // Passes the values saved by the last Set call, so Set must have run first.
            userDialogBox.Open("کاربر", _userId.Value, _displayName, _avatarPartIds, _level, _score, 15);
            AudioPlayer.instance.Play("AudioClick");
        }

        public void Set(long? userId, string displayName, string avatarPartIds, int level, int score, int coins, bool isGameStarter, int otherUserPoints, int userPoints, DateTime endDate, GameState gameState, GameType gameType)
        {
            _userId = userId;
            _displayName = displayName;
            _avatarPartIds = avatarPartIds;
            _level = level;
            _score = score;
            // Only the id and display name fall back to the unspecified competitor. Avatar parts,
            // level and score still come from the arguments, and the fourth argument is always 0.
            userInfoView.Set(userId.HasValue ? userId.Value : _unspecifiedCompetitor.id, userId.HasValue ? displayName : _unspecifiedCompetitor.displayName, avatarPartIds, 0, level, score);
            CoinsText.text = coins.ToString();
            EndDate.text = GetElapsedTime(endDate);
            // Only these two game types toggle the badges. Any other type leaves the gold, score
            // and friendly objects as a previous Set on this reused view left them.
            switch (gameType)
            {
                case GameType.BetOnMatch:
                    GoldObject.SetActive(true);
                    ScoreObject.SetActive(true);
                    FriendlyObject.SetActive(false);
                    break;

                case GameType.Friendly:
                    GoldObject.SetActive(false);
                    ScoreObject.SetActive(false);
                    FriendlyObject.SetActive(true);
                    break;
            }

            // Playing only logs an error and changes nothing else, so a reused row keeps its
            // previous result.
            switch (gameState)
            {
                case GameState.Playing:
                    Debug.LogError("Game Is Playing");
                    break;
                // On a timeout loss the game starter lost and the other side won, and the point
                // labels are hidden. In both branches the chained assignment also recolors both
                // point labels.
                case GameState.TimeOutLose:
                    UserPoint.Object.SetActive(false);
                    OtherUserPoint.Object.SetActive(false);
                    TimeIsUp.Object.SetActive(true);
                    TimeIsUp.Value.text = "اتمام وقت";
                    if (isGameStarter)
                    {
                        TimeIsUp.Color.color = Color.red;
                        Result.Value.text = "باختی";
                        Result.Color.color = Color.red;
                        UserPoint.Color.color = OtherUserPoint.Color.color = Result.Color.color = Color.red;
                    }
                    else
                    {
                        TimeIsUp.Color.color = Color.green;
                        Result.Value.text = "بردی";
                        Result.Color.color = Color.green;
                        UserPoint.Color.color = OtherUserPoint.Color.color = Result.Color.color = Color.green;
                    }
                    break;
                // Mirrors TimeOutLose with the outcome reversed: the game starter wins. This
                // branch leaves the point label colors unchanged.
                case GameState.TimeOutWin:
                    UserPoint.Object.SetActive(false);
                    OtherUserPoint.Object.SetActive(false);
                    TimeIsUp.Object.SetActive(true);
                    TimeIsUp.Value.text = "اتمام وقت";
                    if (!isGameStarter)
                    {
                        TimeIsUp.Color.color = Color.red;
                        Result.Value.text = "باختی";
                        Result.Color.color = Color.red;
                    }
                    else
                    {
                        TimeIsUp.Color.color = Color.green;
                        Result.Value.text = "بردی";
                        Result.Color.color = Color.green;
                    }
                    break;
                // Compares the raw points. For example, 5 against 3 gives a green win, 3 against 5
                // a red loss, and 3 against 3 a tie in the Tie color. Both totals are then
                // written.
                case GameState.ShowingScore:
                    UserPoint.Object.SetActive(true);
                    OtherUserPoint.Object.SetActive(true);
                    TimeIsUp.Object.SetActive(false);
                    if (userPoints > otherUserPoints)
                    {
                        Result.Value.text = "بردی";
                        Result.Color.color = Color.green;
                        UserPoint.Color.color = OtherUserPoint.Color.color = Result.Color.color = Color.green;
                    }
                    else if (userPoints < otherUserPoints)
                    {
                        Result.Value.text = "باختی";
                        Result.Color.color = Color.red;
                        UserPoint.Color.color = OtherUserPoint.Color.color = Result.Color.color = Color.red;
                    }
                    else
                    {
                        Result.Value.text = "مساوی";
                        Result.Color.color = Tie;
                        UserPoint.Color.color = OtherUserPoint.Color.color = Result.Color.color = Tie;
                    }
                    UserPoint.Value.text = userPoints.ToString();
                    OtherUserPoint.Value.text = otherUserPoints.ToString();
                    break;
            }
        }

        /// <summary>
        /// Formats the gap between sinceWhen and the current server time with DateTimeUtils.
        /// </summary>
        protected string GetElapsedTime(DateTime sinceWhen)
        {
            return DateTimeUtils.ToPersianElapsedTimeString(sinceWhen, ServerTime.now);
        }

        /// <summary>
        /// Fetches the dialog by name, injects its components through the container and lowers its
        /// canvas sorting order by one on every call.
        /// </summary>
        private UserDialogBox CreateUserDialogBox()
        {
            var userDialogBox = DialogBoxManager.Get<UserDialogBox>("UserDialogBox");
            _diContainer.InjectGameObject(userDialogBox.gameObject);
            userDialogBox.GetComponent<Canvas>().sortingOrder--;
            return userDialogBox;
        }

        /// <summary>
        /// Zenject calls this method when it injects the component.
        /// </summary>
        [Inject]
        void InjectServices(UnspecifiedCompetitor unspecifiedCompetitor, DiContainer diContainer)
        {
            _unspecifiedCompetitor = unspecifiedCompetitor;
            _diContainer = diContainer;
        }
    }
}
