/*
 * Shows one member row in a group profile's recycled scroll list. The controller injects the cell
 * once and then calls Set with a member record. Set fills the avatar, donation, role and rank
 * widgets, marks whether the row belongs to the signed-in account, and rewires the button.
 * RefreshCellView runs Set again with the stored record, so a record edited in place is redrawn.
 */
namespace Sysavan.Presentation.HomePage.Groups.Browse.Search.Profile {

using Sysavan.Services;
using Sysavan.Services.Models.Groups;
using Sysavan.Presentation.Avatars;
using EnhancedUI.EnhancedScroller;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sysavan.Core.Attributes;
using Zenject;

public class GroupMemberItemView : EnhancedScrollerCellView 
{
    public Color defaultBackgroundColor = Color.white;
     
    public Button button;
    public Color currentUserTagColor;
    public GameObject currentUserTag;
    public TextMeshProUGUI donateText;
    public Sprite firstRankSprite;
    public TextMeshProUGUI groupRoleText;
    public Action<GroupMemberItemView> onClick;
    public Image rankImage;
    public TextMeshProUGUI rankText;
    public Sprite secondRankSprite;
    public Sprite thirdRankSprite;
    public UserInfoView userInfoView;

    private IAccountService _accountService;
    private GroupDetailsMemberServiceOutput _data;
    private bool _injected;

    /// <summary>
    /// The flag is stored as the tag's active state. The setter also tints the button's target
    /// graphic, so the tag and the tint always change together.
    /// </summary>
    public bool isCurrentUser
    {
        get => currentUserTag.activeSelf;
        set
        {
            currentUserTag.SetActive(value);
            button.targetGraphic.color = value ? currentUserTagColor : defaultBackgroundColor;
        }
    }

    public override void RefreshCellView()
    {
        Set(_data); 
    } 

    /// <summary>
    /// The scroller reuses cells and GetCellView calls this on every bind, so the flag stops
    /// Zenject from injecting the same GameObject twice. Injection must happen before Set, which
    /// reads _accountService.
    /// </summary>
    public void Inject(DiContainer diContainer)
    {
        if (_injected)
            return;

        diContainer.InjectGameObject(this.gameObject);

        _injected = true;
    }

    [Inject]
    public void InjectServices(IAccountService accountService)
    {
        _accountService = accountService;
    }   

    public void Set(GroupDetailsMemberServiceOutput data)
    {
        _data = data;
        userInfoView.Set(
            userId: data.id,
            displayName: data.displayName,
            avatarPartIds: data.avatarPartIds,
            normalizedExperience: 0,
            level: data.level,
            score: data.score
        );
        donateText.text = $"اهدا: {data.donate}";
        groupRoleText.text = data.role.GetDisplayName();
        rankText.text = $"{data.rank}";
        // Only ranks below 4 show the medal image. For example, rank 2 shows secondRankSprite,
        // while rank 7 hides the image and leaves only the number text.
        rankImage.enabled = data.rank < 4;
        switch (data.rank)
        {
            case 1:
               rankImage.sprite = firstRankSprite;
               break;
            case 2:
               rankImage.sprite = secondRankSprite;
               break;
            case 3:
               rankImage.sprite = thirdRankSprite;
               break;
        }
        // This must run before RegisterOnClick, which reads the flag.
        isCurrentUser = _accountService.userId == data.id;
        RegisterOnClick();
    }

    private void RegisterOnClick()
    {
        // Clears listeners left over from the record this reused cell showed before. The signed-in
        // account's own row then gets no click handler.
        button.onClick.RemoveAllListeners();

        if(isCurrentUser)
            return;

        button.onClick.AddListener(() => 
        {
           onClick?.Invoke(this);
        });
    }
}
}
