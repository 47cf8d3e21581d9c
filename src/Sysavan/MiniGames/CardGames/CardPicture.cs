/*
 * Maps picture Ids to sprites through a static instance set in Awake, so SpritePicture works only
 * after a CardPicture has awoken. First throws when no picture has the Id.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.MiniGames.CardGames
{
    public class CardPicture : MonoBehaviour
    {
        private static CardPicture instance;

        public List<Picture> Pictures;

        #region new card game properties


        private void Awake()
        {
            instance = this;
        }

        public static Sprite SpritePicture(int id)
        {
            return instance.Pictures.First(x => x.Id == id).Sprite;
        }

        #endregion

        [System.Serializable]
        public class Picture
        {
            public int Id;
            public Sprite Sprite;
        }
    }
}
