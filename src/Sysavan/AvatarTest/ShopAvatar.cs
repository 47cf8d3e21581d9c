/*
 * A shop list entry that shows one item's price, ownership and lock state and routes its two
 * buttons to callbacks set by its owner. Set with null hides the entry. Otherwise the base draws
 * the part and Type sets the frame and labels. ShowLock runs after Type, so a locked item's lock
 * frame replaces the type frame. The buttons are then rebound to the current model.
 */
using System;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;
using RTLTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.AvatarTest
{
    public class ShopAvatar : FeatureAvatar
    {
        public Animator Animator;
        public Image BuyButton;
        public GameObject CoinObject;
        public GameObject Lock;
        public RTLTextMeshPro LockText;
        public Button PreviewButton;
        /// <summary>
        /// Callbacks receive the model current at click time, because the listeners read Details
        /// when invoked.
        /// </summary>
        public Action<AvatarShopModel> PreviewOnClick;
        public Button SelectButton;
        public Action<AvatarShopModel> SelectOnClick;
        public RTLTextMeshPro Text;
        public RTLTextMeshPro TextButton;
        public RTLTextMeshPro TextCoin;

        public void PlayLockAnimation()
        {
            // Restarts the Lock state on layer 0 from its beginning.
            Animator?.Play("Lock", 0, 0);
        }

        public override void Preview()
        {
        }

        public virtual void Select()
        {
        }

        public override void Set(AvatarShopModel model)
        {
            gameObject.SetActive(model is not null);
            if (model is null)
            {
                return;
            }

            base.Set(model);

            Type();
            ShowLock();

            RegisterOnClick();

            // The buy button is visible only while the model's isSelect flag is true.
            SetActiveBuyButton(model.isSelect);
        }

        public void SetActiveBuyButton(bool value)
        {
            BuyButton.gameObject.SetActive(value);
        }

        private void RegisterOnClick()
        {
            // Clearing listeners first keeps repeated Set calls on a reused entry from stacking
            // handlers.
            PreviewButton.onClick.RemoveAllListeners();
            SelectButton.onClick.RemoveAllListeners();
            PreviewButton.onClick.AddListener(() => { PreviewOnClick?.Invoke(Details); });
            SelectButton.onClick.AddListener(() => { SelectOnClick?.Invoke(Details); });
        }

        private void ShowLock()
        {
            Lock.SetActive(Details.isLocked);
            if (Details.isLocked)
            {
                Frame.sprite = _avatarService.Frame(ShopAvatarType.Lock);
                LockText.text = "سطح " + Details.requiredLevel;
            }
        }

        private void Type()
        {
            Frame.sprite = _avatarService.Frame(Details.type);

            // Coin and main text are reset for every type. TextButton is not, so a type outside
            // these cases keeps the button text from an earlier Set.
            CoinObject.SetActive(false);
            Text.text = string.Empty;
            switch (Details.type)
            {
                case ShopAvatarType.Set:
                    TextButton.text = "انتخاب";
                    Text.text = "انتخاب شده";
                    break;
                case ShopAvatarType.Bought:
                    Text.text = "موجود";
                    TextButton.text = "انتخاب";
                    break;
                case ShopAvatarType.SoftCurrency:
                    // A soft-currency item with cost 0 is shown with the bought frame and labels
                    // instead of a coin price.
                    if (Details.cost != 0)
                    {
                        CoinObject.SetActive(true);
                        TextButton.text = " خرید ";
                        TextCoin.text = Details.cost.ToString();
                    }
                    else
                    {
                        Text.text = "موجود";
                        TextButton.text = "انتخاب";
                        Frame.sprite = _avatarService.Frame(ShopAvatarType.Bought);
                    }

                    break;
                case ShopAvatarType.HardCurrency:
                    Text.text = Details.cost + " تومان ";
                    TextButton.text = "خرید";
                    break;
            }
        }
    }
}
