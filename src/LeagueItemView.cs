/*
 * Renders one row of a league leaderboard inside an EnhancedScroller. Set tints the background,
 * writes the rank with a medal sprite, writes the league score, fills the user info view and then
 * rewires the button. A tap is forwarded through onClick with the cell itself, so the owner can
 * map the cell back to its row.
 */
using Sysavan.Presentation.Avatars;
using EnhancedUI.EnhancedScroller;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LeagueItemView : EnhancedScrollerCellView
{
    DiContainer _diContainer;

    public UserInfoView userInfoView;

    public Sprite empty;
    public Sprite gold;
    public Sprite silver;
    public Sprite bronze;

    public Button button;
    public TextMeshProUGUI index;
    public TextMeshProUGUI win;
    public Image rankImage;
    public Image background;

    public Action<LeagueItemView> onClick;

    public Color SelfColor;
    bool _injected;

    void Start()
    {
    }

    public void Inject(DiContainer diContainer)
    {
        // The scroller can hand the same cell back many times, and Inject is called on every
        // hand-out, so the flag limits container injection to the first call.
        if (_injected)
        {
            return;
        }

        diContainer.InjectGameObject(this.gameObject);

        _injected = true;
    }

    void SetColorBackground(bool isMyUser)
    {
        background.color = isMyUser ? SelfColor : Color.white;
    }

    void RegisterOnClick()
    {
        // Clearing first keeps a reused cell from stacking one listener per Set call, which would
        // raise onClick several times per tap.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            onClick?.Invoke(this);
        });
    }

    /// <summary>
    /// The win label gets leagueScore, while score goes only to userInfoView; the listener is
    /// registered last, after all content is in place.
    /// </summary>
    public void Set(int rank, long userId, string displayName, string avatarPartIds, int level, int score, int donate, bool isMyUser, int leagueScore)
    {
        SetColorBackground(isMyUser);
        SetRank(rank);
        SetLeagueScore(leagueScore);
        userInfoView.Set(userId, displayName, avatarPartIds, 0, level, score);
        RegisterOnClick();
    }

    void SetLeagueScore(int number)
    {
        win.text = number.ToString();
    }

    void SetRank(int rank)
    {
        index.text = rank.ToString();
        // Ranks 1, 2 and 3 get the gold, silver and bronze sprites; any other value, including 0
        // or a negative, gets empty. For example, rank 2 shows "2" with silver.
        switch (rank)
        {
            case 1:
                rankImage.sprite = gold;
                break;
            case 2:
                rankImage.sprite = silver;
                break;
            case 3:
                rankImage.sprite = bronze;
                break;
            default:
                rankImage.sprite = empty;
                break;
        }
    }
}
