/*
 * Shows a popup grid of GroupAvatar previews for the shop items of one part type. Set hides every
 * pooled entry, opens the popup, switches which image layers each entry's avatar shows for that
 * part type, then fills and shows one entry per model in list order. GroupAvatar.Preview stores
 * its model in Details after DeactivateFrames clears the other highlights. DeactivatePanel hides
 * the shop's buy buttons through AvatarShopUI before closing the popup.
 */
using System.Collections.Generic;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage.Home.AvatarShop;
using Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller;
using UnityEngine;
using AvatarShopModel = Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller.AvatarShopModel;

namespace Sysavan.AvatarTest
{
    public class AvatarPopup : MonoBehaviour
    {
        /// <summary>
        /// Pool of preview entries. Entry i shows model i, and entries past the model count stay
        /// hidden.
        /// </summary>
        public List<GroupAvatar> Avatars;
        /// <summary>
        /// Model of the entry last previewed, written by GroupAvatar.Preview.
        /// </summary>
        public AvatarShopModel Details;

        public void DeactivateFrames()
        {
            foreach (var avatar in Avatars)
            {
                avatar.Frame.enabled = false;
            }
        }

        public void DeactivatePanel()
        {
            AvatarShopUI.Instance.DeactivateAllButtonBuyShopAvatars();
            Deselect();
        }

        public void Deselect()
        {
            gameObject.SetActive(false);
        }

        public void Set(AvatarPartType avatarPartType, List<AvatarShopModel> avatars)
        {
            // Hides every entry first, so a list shorter than the previous one leaves no stale
            // entries visible.
            DeactivateAvatars();
            gameObject.SetActive(true);
            // Background and unlisted types change no layers, so the visibility left by the
            // previous call stays.
            switch (avatarPartType)
            {
                case AvatarPartType.Hair:
                    SetActiveCloth(false);
                    break;
                case AvatarPartType.Clothe:
                    SetActiveCloth(true);
                    break;
                case AvatarPartType.Mouth:
                    SetActiveMouth();
                    break;
                case AvatarPartType.Background:
                    break;
                default:
                    break;
            }

            for (var i = 0; i < avatars.Count; i++)
            {
                // With more models than pooled entries, indexing Avatars throws. The catch logs
                // that model's part id and the loop goes on, so the extra models are not shown.
                try
                {
                    Avatars[i].Set(avatars[i]);
                    Avatars[i].gameObject.SetActive(true);
                }
                catch
                {
                    Debug.LogError(avatars[i].avatarPartId);
                }
            }
        }

        private void DeactivateAvatars()
        {
            foreach (var groupAvatar in Avatars)
            {
                groupAvatar.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// For true (clothes), the body and cloth layers are shown and hair is hidden. For false
        /// (hair), hair is shown and body and cloth are hidden. Mouth layers are hidden either way.
        /// </summary>
        private void SetActiveCloth(bool value)
        {
            foreach (var groupAvatar in Avatars)
            {
                groupAvatar.Avatar.Body.gameObject.SetActive(value);
                foreach (var hair in groupAvatar.Avatar.Hair)
                {
                    hair.gameObject.SetActive(!value);
                }

                foreach (var cloth in groupAvatar.Avatar.Cloth)
                {
                    cloth.gameObject.SetActive(value);
                }

                foreach (var mouth in groupAvatar.Avatar.Mouth)
                {
                    mouth.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Leaves only the mouth layers visible on every entry.
        /// </summary>
        private void SetActiveMouth()
        {
            foreach (var groupAvatar in Avatars)
            {
                groupAvatar.Avatar.Body.gameObject.SetActive(false);
                foreach (var hair in groupAvatar.Avatar.Hair)
                {
                    hair.gameObject.SetActive(false);
                }

                foreach (var cloth in groupAvatar.Avatar.Cloth)
                {
                    cloth.gameObject.SetActive(false);
                }

                foreach (var mouth in groupAvatar.Avatar.Mouth)
                {
                    mouth.gameObject.SetActive(true);
                }
            }
        }
    }
}
