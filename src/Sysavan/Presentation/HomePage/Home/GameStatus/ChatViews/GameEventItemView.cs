/*
 * Abstract base for rows in the game chat list, holding the sender's user id, the date label and
 * injected services for subclasses. Click registration is a no-op, so these rows ignore any click
 * handler passed in.
 */
using Sysavan.Core.Json;
using Sysavan.Core.Views;
using Sysavan.Services;
using Sysavan.Services.Infrastructure;
using System;
using TMPro;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.HomePage.Home.GameStatus.ChatViews
{
    public abstract class GameEventItemView : MonoBehaviour, IItemView
    {
        public long userId { get; private set; }
        public TextMeshProUGUI dateText;

        protected IAccountService accountService;
        protected DiContainer diContainer;
        protected IGroupService groupService;
        protected IJsonService jsonService;

        //Zenject services injection
        [Inject]
        public void InjectServices(DiContainer diContainer, 
                IJsonService jsonService, 
                IAccountService accountService, 
                IGroupService groupService)
        {
            this.diContainer = diContainer;
            this.jsonService = jsonService;
            this.accountService = accountService;
            this.groupService = groupService;
        }

        //IItemView interface
        public void RegisterOnClick( Action onClick )
        {
            //no-op
        }

        ////////////////////////////////////////////////
        //new interface
        public virtual void Set(long userId)
        {
            // Subclass Set overloads call this first, so userId is stored before they fill their
            // own fields.
            this.userId = userId;
        }

        protected void SetCreatedDate(DateTime? createdDate, TextMeshProUGUI dateText)
        {
            // Points the date at another label before formatting, so later calls to the
            // one-argument overload write to that label.
            this.dateText = dateText;
            SetCreatedDate(createdDate );
        }

        protected void SetCreatedDate(DateTime? createdDate)
        {
            // A null date hides the label. Otherwise the label shows the time elapsed from
            // createdDate to the current server time, formatted by DateTimeUtils.
            dateText.gameObject.SetActive(createdDate.HasValue);
            if (createdDate.HasValue)
            {
                dateText.text = DateTimeUtils.ToPersianElapsedTimeString(createdDate.Value, ServerTime.now);
            }
        }

        ////////////////////////////////////////////////
        //implementation
        protected virtual void Start()
        {
        }
    }
}
