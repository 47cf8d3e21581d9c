/*
 * Looks up the background sprite for a mini-game category in a list configured in the Unity
 * inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sysavan.Domain.Enums;
using UnityEngine;

namespace Sysavan.MiniGames.View
{
    public class Background : MonoBehaviour
    {
        [Serializable]
        public class CategorySprite
        {
            public Category Category;
            public Sprite Sprite;
        }

        public List<CategorySprite> CategoriesSprites;
        public Sprite Default;

        public Sprite Sprite(Category category)
        {
            // If a category is listed twice, the first entry wins; a category with no entry yields
            // Default.
            return CategoriesSprites.FirstOrDefault(x => x.Category == category)?.Sprite ?? Default;
        }
    }
}
