/*
 * Shop entry built on AvatarModel, adding a part type, lock, purchase, set and selection flags, a
 * position index and a nested list of entries.
 */
using System.Collections.Generic;
using Sysavan.Presentation.Avatars;

namespace Sysavan.Presentation.HomePage.Home.AvatarShop.Scroller
{
    public class AvatarShopModel: AvatarModel
    {
        public AvatarPartType avatarType;
        public bool isLocked;
        public bool haveGroupId;
        public bool isBought;
        public bool isSet;
        public bool isSelect;
        public int index;
        
        public List<AvatarShopModel> avatarModels;
    }
}
