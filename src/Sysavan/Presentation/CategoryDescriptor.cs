/*
 * Inspector-filled table mapping each Category to its title, background color and icon.
 */
using System;
using Sysavan.Domain.Enums;
using UnityEngine;

namespace Sysavan.Presentation
{
    [Serializable]
    public class CategoryDescriptor
    {
        public Detail[] details;

        /// <summary>
        /// Returns the first matching entry, or a default Detail with null title and icon when none
        /// matches.
        /// </summary>
        public Detail Get(Category key)
        {
            return Array.Find(details, d => d.category == key);
        }

        [Serializable]
        public struct Detail
        {
            public string title;
            public Color backgroundColor;
            public Category category;
            public Sprite icon;
        }
    }
}
