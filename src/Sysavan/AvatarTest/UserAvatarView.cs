/*
 * Draws a layered avatar into fixed Image slots, either one part at a time or from a whole string
 * of part ids. Set parses the string through AvatarService and refuses it when the service does
 * not accept the full set. Otherwise it picks one id per part type and calls the matching setter.
 * Each CheckSupported overload clears the NotSupported marker; on rejection it blanks every sprite
 * and shows the marker. Hair, cloth and mouth are drawn from several stacked slots, while the
 * other parts each use one image.
 */
using System.Collections.Generic;
using Sysavan.Presentation.Avatars;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.AvatarTest
{
    public class UserAvatarView : MonoBehaviour
    {
        public Image[] Hair;
        public Image Eye;
        public Image[] Mouth;
        public Image Nose;
        public Image Face;
        public Image Body;
        public Image Background;
        public Image Glasses;
        public Image[] Cloth;
        public GameObject NotSupported;
        private AvatarService _avatarService;

        /// <summary>
        /// Raw id string from the last Set. It is stored before the support check, so it is kept
        /// even when the string is rejected.
        /// </summary>
        public string AvatarPartIds { get; set; }

        [Inject]
        public void InjectServices(AvatarService avatarService)
        {
            _avatarService = avatarService;
        }

        /// <summary>
        /// Ids parsed by the last Set; starts empty.
        /// </summary>
        private List<int> parts = new List<int>();
        public void Set(string avatarPartIds)
        {
            AvatarPartIds = avatarPartIds;

            parts = _avatarService.GetAvatarPartIds(avatarPartIds);

            if (!CheckSupported(avatarPartIds))
            {
                return;
            }

            // Each call passes a block of a thousand ids, e.g. 1000 and 2000 for hair. Background
            // uses the 7000 block and glasses the 8000 block.
            SetHair(_avatarService.PartId(parts, 1000, 2000));
            SetEye(_avatarService.PartId(parts, 2000, 3000));
            SetMouth(_avatarService.PartId(parts, 3000, 4000));
            SetNose(_avatarService.PartId(parts, 4000, 5000));
            SetFace(_avatarService.PartId(parts, 5000, 6000));
            SetClothe(_avatarService.PartId(parts, 6000, 7000));
            SetGlasses(_avatarService.PartId(parts, 8000, 9000));
            SetBackground(_avatarService.PartId(parts, 7000, 8000));
        }

        public bool CheckSupported(string avatarPartIds)
        {
            NotSupported.gameObject.SetActive(false);
            // The string is parsed again here, so this overload also works when called without
            // Set.
            if (!_avatarService.IsAllAvatars(_avatarService.GetAvatarPartIds(avatarPartIds)))
            {
                // Only sprites are replaced; the slot GameObjects keep their active state.
                Eye.sprite = Nose.sprite = Face.sprite = Body.sprite = Background.sprite = Glasses.sprite = _avatarService.Empty();
                foreach (var item in Hair)
                {
                    item.sprite = _avatarService.Empty();
                }
                foreach (var item in Cloth)
                {
                    item.sprite = _avatarService.Empty();
                }
                foreach (var item in Mouth)
                {
                    item.sprite = _avatarService.Empty();
                }
                NotSupported.gameObject.SetActive(true);
                return false;
            }
            return true;
        }
        
        public bool CheckSupported(int avatarPartId, AvatarPartType avatarPartType)
        {
            NotSupported.gameObject.SetActive(false);
            if (!_avatarService.IsPartAvatar(avatarPartId, avatarPartType))
            {
                Eye.sprite = Nose.sprite = Face.sprite = Body.sprite = Background.sprite = Glasses.sprite = _avatarService.Empty();
                foreach (var item in Hair)
                {
                    item.sprite = _avatarService.Empty();
                }
                foreach (var item in Cloth)
                {
                    item.sprite = _avatarService.Empty();
                }
                foreach (var item in Mouth)
                {
                    item.sprite = _avatarService.Empty();
                }
                NotSupported.gameObject.SetActive(true);
                return false;
            }
            return true;
        }

        public void SetEye(int id)
        {
            Eye.sprite = _avatarService.EyeSprite(id);
        }

        public void SetNose(int id)
        {
            Nose.sprite = _avatarService.NoseSprite(id);
        }

        /// <summary>
        /// Hides every mouth slot, then gives slot i the i-th detail from the service. A detail
        /// with no sprite leaves its slot hidden but still uses up its index, so slots stay aligned
        /// with detail positions. Mouth must have at least as many slots as the service returns
        /// details.
        /// </summary>
        public void SetMouth(int id)
        {
            foreach (var item in Mouth)
            {
                item.gameObject.SetActive(false);
            }

            var i = 0;
            foreach (var detail in _avatarService.MouthParts(id))
            {
                if (detail.Sprite != null)
                {
                    Mouth[i].sprite = detail.Sprite;
                    Mouth[i].color = detail.Color;
                    Mouth[i].gameObject.SetActive(true);
                }
                i++;
            }
        }

        public void SetFace(int id)
        {
            Face.sprite = _avatarService.FaceSprite(id);
            // The body id uses the face's offset within its thousand block: face 5003 gives 3 +
            // 9000 = body 9003.
            Body.sprite = _avatarService.BodySprite(id % 1000 + 9000);
        }

        public void SetGlasses(int id)
        {
            Glasses.sprite = _avatarService.GlassesSprite(id);
        }

        /// <summary>
        /// Same slot scheme as SetMouth, applied to the Cloth array.
        /// </summary>
        public void SetClothe(int id)
        {
            foreach (var item in Cloth)
            {
                item.gameObject.SetActive(false);
            }

            var i = 0;
            foreach (var detail in _avatarService.ClotheParts(id))
            {
                if (detail.Sprite != null)
                {
                    Cloth[i].sprite = detail.Sprite;
                    Cloth[i].color = detail.Color;
                    Cloth[i].gameObject.SetActive(true);
                }
                i++;
            }
        }

        /// <summary>
        /// Same slot scheme as SetMouth, applied to the Hair array.
        /// </summary>
        public void SetHair(int id)
        {
            foreach (var item in Hair)
            {
                item.gameObject.SetActive(false);
            }

            var i = 0;
            foreach (var detail in _avatarService.HairParts(id))
            {
                if (detail.Sprite != null)
                {
                    Hair[i].sprite = detail.Sprite;
                    Hair[i].color = detail.Color;
                    Hair[i].gameObject.SetActive(true);
                }
                i++;
            }
        }

        public void SetBackground(int id)
        {
            Background.sprite = _avatarService.BackgroundSprite(id);
        }
    }
}
