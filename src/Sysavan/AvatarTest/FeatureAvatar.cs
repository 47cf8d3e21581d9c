/*
 * Base for avatar shop entries that render one item onto a UserAvatarView and hold its shop model.
 * Zenject calls InjectServices to fill the protected service fields that subclasses use. Set
 * stores the model, draws its part on this entry's own view through SetAvatarPart, then derives
 * the model's display type. Subclasses supply Preview and may extend Set.
 */
using Sysavan.Presentation.Applications;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using Sysavan.Services.Markets;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.AvatarTest
{
    public abstract class FeatureAvatar : MonoBehaviour
    {
        public UserAvatarView Avatar;
        public AvatarShopModel Details;
        /// <summary>
        /// Highlight or status frame image; subclasses toggle it or swap its sprite.
        /// </summary>
        public Image Frame;

        protected IAccountService _accountService;

        protected IApplicationService _applicationService;
        protected AvatarService _avatarService;
        protected IMarketService _marketService;

        protected ServiceRunner _serviceRunner;
        protected IShopsService _shopsService;

        public abstract void Preview();

        [Inject]
        public void InjectServices(IShopsService shopsService,
            IAccountService accountService,
            ServiceRunner serviceRunner,
            IApplicationService applicationService,
            AvatarService avatarService,
            IMarketService marketService)
        {
            _shopsService = shopsService;
            _accountService = accountService;
            _serviceRunner = serviceRunner;
            _applicationService = applicationService;
            _avatarService = avatarService;
            _marketService = marketService;
        }

        /// <summary>
        /// Writes type onto the model object passed in, so the caller's reference sees the change.
        /// isSet takes precedence over isBought, and when neither is true the type keeps the value
        /// it came with.
        /// </summary>
        public virtual void Set(AvatarShopModel details)
        {
            Details = details;

            SetAvatarPart(Avatar);

            if (Details.isSet)
            {
                Details.type = ShopAvatarType.Set;
            }
            else if (Details.isBought)
            {
                Details.type = ShopAvatarType.Bought;
            }
        }

        /// <summary>
        /// Used both on this entry's own view and, from GroupAvatar, on the shop's default avatar.
        /// If the view reports the id unsupported for the type, the view has already blanked itself
        /// and shown its NotSupported marker, so nothing is set. A part type outside the listed
        /// cases changes nothing.
        /// </summary>
        public void SetAvatarPart(UserAvatarView avatar)
        {
            if (!avatar.CheckSupported(Details.avatarPartId, Details.avatarType))
            {
                return;
            }

            switch (Details.avatarType)
            {
                case AvatarPartType.Hair:
                    avatar.SetHair(Details.avatarPartId);
                    break;
                case AvatarPartType.Eye:
                    avatar.SetEye(Details.avatarPartId);
                    break;
                case AvatarPartType.Mouth:
                    avatar.SetMouth(Details.avatarPartId);
                    break;
                case AvatarPartType.Nose:
                    avatar.SetNose(Details.avatarPartId);
                    break;
                case AvatarPartType.Face:
                    avatar.SetFace(Details.avatarPartId);
                    break;
                case AvatarPartType.Clothe:
                    avatar.SetClothe(Details.avatarPartId);
                    break;
                case AvatarPartType.Glasses:
                    avatar.SetGlasses(Details.avatarPartId);
                    break;
                case AvatarPartType.Background:
                    avatar.SetBackground(Details.avatarPartId);
                    break;
            }
        }
    }
}
