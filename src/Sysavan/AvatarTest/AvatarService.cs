/*
 * Maps packed avatar part ids to catalog entries held in an AvatarDescriptor. A part list travels
 * as a dash-separated string, and GetAvatarPartIds turns it into integers, using a default string
 * when it is empty. Each id's thousand band gives its part type, as GetMinRange lists them: hair
 * 1000, eye 2000, mouth 3000, nose 4000, face 5000, clothe 6000, glasses 8000, background 9000.
 * IsAllAvatars and IsPartAvatar check ids against the catalogs, and PartId picks one id per band.
 * The sprite and detail getters turn an id into art, falling back to a fixed entry of the same
 * catalog when the id is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Presentation.Avatars;
using Sysavan.Presentation.HomePage;
using UnityEngine;

namespace Sysavan.AvatarTest
{
    /// <summary>
    /// Holds no state beyond the two references given at construction, so every call reads the
    /// descriptor's catalogs as they are at that moment.
    /// </summary>
    public class AvatarService
    {
        /// <summary>
        /// Catalogs of hairs, eyes, mouths, noses, faces, clothes, glasses, backgrounds, bodies and
        /// frames, each searched by Id.
        /// </summary>
        private readonly AvatarDescriptor _avatarDescriptor;
        /// <summary>
        /// Only its avatarPartIds string is read, as the part list used when a caller supplies
        /// none.
        /// </summary>
        private readonly UnspecifiedCompetitor _unspecifiedCompetitor;

        public AvatarService(AvatarDescriptor avatarDescriptor, UnspecifiedCompetitor unspecifiedCompetitor)
        {
            _avatarDescriptor = avatarDescriptor;
            _unspecifiedCompetitor = unspecifiedCompetitor;
        }

        /// <summary>
        /// Null or empty input is replaced by the default string before parsing.
        /// </summary>
        public List<int> GetAvatarPartIds(string avatarParts)
        {
            if(string.IsNullOrEmpty(avatarParts))
                avatarParts = _unspecifiedCompetitor.avatarPartIds;
            // Example: "1003-2001-3000" gives [1003, 2001, 3000]. An empty segment, such as the
            // middle of "1003--2001", or any non-numeric text makes Convert.ToInt32 throw
            // FormatException.
            return avatarParts.Split('-').Select(a => Convert.ToInt32(a)).ToList();
        }

        /// <summary>
        /// A band with no ids in the list counts as satisfied, so an empty list returns true. Ids
        /// outside the eight checked bands, such as 7000s or 0, are ignored.
        /// </summary>
        public bool IsAllAvatars(List<int> avatarParts)
        {
            var isHair = false;
            var isBackground = false;
            var isClothe = false;
            var isEye = false;
            var isFace = false;
            var isGlasses = false;
            var isNose = false;
            var isMouth = false;
            
            // The band check only decides whether hair must be validated. The catalog test that
            // follows passes if any hair Id appears anywhere in the list, not only if every 1000s
            // id is a known hair. So with hair 1003 in the catalog, [1003, 1999] passes.
            if (avatarParts.Any(y => y >= 1000 && y < 2000))
            {
                if (_avatarDescriptor.Hairs.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isHair = true;
                }
            }
            else
                isHair = true;
            if (avatarParts.Any(y => y >= 9000 && y < 10000))
            {
                if (_avatarDescriptor.Backgrounds.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isBackground = true;
                }
            }
            else
                isBackground = true;
            if (avatarParts.Any(y => y >= 6000 && y < 7000))
            {
                if (_avatarDescriptor.Clothes.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isClothe = true;
                }
            }
            else
                isClothe = true;
            if (avatarParts.Any(y => y >= 2000 && y < 3000))
            {
                if (_avatarDescriptor.Eyes.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isEye = true;
                }
            }
            else
                isEye = true;
            if (avatarParts.Any(y => y >= 5000 && y < 6000))
            {
                if (_avatarDescriptor.Faces.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isFace = true;
                }
            }
            else
                isFace = true;
            if (avatarParts.Any(y => y >= 8000 && y < 9000))
            {
                if (_avatarDescriptor.Glasses.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isGlasses = true;
                }
            }
            else
                isGlasses = true;   
            if (avatarParts.Any(y => y >= 4000 && y < 5000))
            {
                if (_avatarDescriptor.Noses.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isNose = true;
                }
            }
            else
                isNose = true;
            if (avatarParts.Any(y => y >= 3000 && y < 4000))
            {
                if (_avatarDescriptor.Mouths.Any(x => avatarParts.Any(y => y == x.Id)))
                {
                    isMouth = true;
                }
            }
            else
                isMouth = true;
            
            // One failing band fails the whole list. Example: [1003, 2500], where 1003 is a hair
            // but no eye has Id 2500, returns false.
            return isMouth && isNose && isGlasses && isFace && isEye && isClothe && isBackground && isHair;
        }
        /// <summary>
        /// Checks a single id against the one catalog named by the type, without looking at its
        /// band.
        /// </summary>
        public bool IsPartAvatar(int avatarPartId, AvatarPartType avatarPartType)
        {
            switch (avatarPartType)
            {
                case AvatarPartType.Hair:
                    return _avatarDescriptor.Hairs.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Eye:
                    return _avatarDescriptor.Eyes.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Mouth:
                    return _avatarDescriptor.Mouths.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Nose:
                    return _avatarDescriptor.Noses.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Face:
                    return _avatarDescriptor.Faces.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Clothe:
                    return _avatarDescriptor.Clothes.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Glasses:
                    return _avatarDescriptor.Glasses.Any(x => x.Id == avatarPartId);
                case AvatarPartType.Background:
                    return _avatarDescriptor.Backgrounds.Any(x => x.Id == avatarPartId);
                default:
                    // Any enum value outside the eight listed types throws rather than returning
                    // false.
                    throw new NotImplementedException("NotSupported");
            }
        }
        /// <summary>
        /// Returns the first id with min &lt;= id &lt; max, so max is exclusive.
        /// </summary>
        public int PartId(List<int> parts,int min, int max)
        {
            var id = parts.FirstOrDefault(x => x >= min &&  x < max);
            // When nothing matches, FirstOrDefault yields 0 and the band start is returned
            // instead. Example: [1003, 2001] with 2000..3000 gives 2001, and with 8000..9000 gives
            // 8000. A genuine id of 0 would also be treated as missing.
            return id != 0 ? id : min;
        }
        
        /// <summary>
        /// An unknown id, or an entry whose Sprite is null, falls back to eye 2000. First throws
        /// InvalidOperationException if that entry is absent from the catalog.
        /// </summary>
        public Sprite EyeSprite(int id)
        {
            return _avatarDescriptor.Eyes.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Eyes.First(x => x.Id == 2000).Sprite;
        }
        
        public Sprite NoseSprite(int id)
        {
            return _avatarDescriptor.Noses.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Noses.First(x => x.Id == 4000).Sprite;
        }
        /// <summary>
        /// Mouths and hairs return a list of PartDetails rather than one sprite, with the same null
        /// fallback, here to mouth 3000.
        /// </summary>
        public List<AvatarDescriptor.PartDetails> MouthParts(int id)
        {
            return _avatarDescriptor.Mouths.FirstOrDefault(x => x.Id == id)?.Details ?? _avatarDescriptor.Mouths.First(x => x.Id == 3000).Details;
        }
        
        public Sprite FaceSprite(int id)
        {
            return _avatarDescriptor.Faces.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Faces.First(x => x.Id == 5000).Sprite;
        }
        
        /// <summary>
        /// The fallback Id here is 7000, a separate constant from the 9000 that GetMinRange and
        /// IsAllAvatars use for backgrounds.
        /// </summary>
        public Sprite BackgroundSprite(int id)
        {
            return _avatarDescriptor.Backgrounds.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Backgrounds.First(x => x.Id == 7000).Sprite;
        }
       
        public Sprite GlassesSprite(int id)
        {
            return _avatarDescriptor.Glasses.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Glasses.First(x => x.Id == 8000).Sprite;
        }
        
        public List<AvatarDescriptor.PartDetails> HairParts(int id)
        {
            return _avatarDescriptor.Hairs.FirstOrDefault(x => x.Id == id)?.Details ?? _avatarDescriptor.Hairs.First(x => x.Id == 1000).Details;
        }
        
        /// <summary>
        /// Reads the Bodies catalog, falling back to body 9000.
        /// </summary>
        public Sprite BodySprite(int id)
        {
            return _avatarDescriptor.Bodies.FirstOrDefault(x => x.Id == id)?.Sprite ?? _avatarDescriptor.Bodies.First(x => x.Id == 9000).Sprite;
        }
         
        
        public List<AvatarDescriptor.PartDetails> ClotheParts(int id)
        {
            return _avatarDescriptor.Clothes.FirstOrDefault(x => x.Id == id)?.Details ?? _avatarDescriptor.Clothes.First(x => x.Id == 6000).Details;
        }
        /// <summary>
        /// Unlike the other getters, this has no fallback: it dereferences whatever FirstOrDefault
        /// returns for the type.
        /// </summary>
        public Sprite Frame(ShopAvatarType type)
        {
            return _avatarDescriptor.Frames.FirstOrDefault(x => x.ShopAvatarType == type).Sprite;
        }
        /// <summary>
        /// Returns the descriptor's Temp sprite unchanged.
        /// </summary>
        public Sprite Empty()
        {
            return _avatarDescriptor.Temp;
        }

        /// <summary>
        /// Band starts matching IsAllAvatars; no part type maps to the 7000s.
        /// </summary>
        public  int GetMinRange(AvatarPartType avatarPartType)
        {
            switch (avatarPartType)
            {
                case AvatarPartType.Hair:
                    return 1000;
                case AvatarPartType.Eye:
                    return 2000;
                case AvatarPartType.Mouth:
                    return 3000;
                case AvatarPartType.Nose:
                    return 4000;
                case AvatarPartType.Face:
                    return 5000;
                case AvatarPartType.Clothe:
                    return 6000;
                case AvatarPartType.Glasses:
                    return 8000;
                case AvatarPartType.Background:
                    return 9000;
                default:
                    throw new NotImplementedException("You Are Crazy");
            }
        } 
        /// <summary>
        /// Most types return their band's last id, while Background returns 10000. PartId compares
        /// with &lt; max, so a bound taken from here leaves out that last id itself, such as 1999.
        /// </summary>
        public  int GetMaxRange(AvatarPartType avatarPartType)
        {
            switch (avatarPartType)
            {
                case AvatarPartType.Hair:
                    return 1999;
                case AvatarPartType.Eye:
                    return 2999;
                case AvatarPartType.Mouth:
                    return 3999;
                case AvatarPartType.Nose:
                    return 4999;
                case AvatarPartType.Face:
                    return 5999;
                case AvatarPartType.Clothe:
                    return 6999;
                case AvatarPartType.Glasses:
                    return 8999;
                case AvatarPartType.Background:
                    return 10000;
                default:
                    throw new NotImplementedException("You Are Crazy");
            }
        } 
    }
}
