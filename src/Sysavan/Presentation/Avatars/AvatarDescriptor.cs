/*
 * Holds the avatar shop's serialized catalog: one list per avatar category, plus frame sprites
 * keyed by ShopAvatarType. Each entry carries an id, prices in Coin and HardCurrency, a Level, an
 * Arrangement and its sprite data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.Presentation.Avatars {
    [Serializable]
    public class AvatarDescriptor {
        public List<Part> Clothes;
        public List<Part> Hairs;
        public List<SinglePart> Eyes;
        public List<SinglePart> Noses;
        public List<Part> Mouths;
        public List<SinglePart> Faces;
        public List<SinglePart> Bodies;
        public List<SinglePart> Glasses;
        public List<SinglePart> Backgrounds;
        public Sprite Temp;
        public List<AvatarFrame> Frames;

        [Serializable]
        public class Part {
            public int Id;
            public int Coin;
            public int HardCurrency;
            public int Level;
            public int Arrangement;
            public int GroupId;
            public List<PartDetails> Details;
        }

        [Serializable]
        public class PartDetails {
            public Color Color;
            public Sprite Sprite;
        }

        [Serializable]
        public class SinglePart {
            public int Id;
            public int Coin;
            public int HardCurrency;
            public int Level;
            public int Arrangement;
            public Sprite Sprite;
        }

        [Serializable]
        public class AvatarFrame {
            public ShopAvatarType ShopAvatarType;
            public Sprite Sprite;
        }

        /// <summary>
        /// Pairs a ShopAvatarType with a sprite, with the same shape as AvatarFrame.
        /// </summary>
        [Serializable]
        public class ButtonSprite {
            public ShopAvatarType ShopAvatarType;
            public Sprite Sprite;
        }
    }
}
