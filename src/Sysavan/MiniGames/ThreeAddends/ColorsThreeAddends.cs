/*
 * Serializable colour set for the ThreeAddends tiles, with white, green, red and yellow as
 * defaults that the Inspector can override.
 */
using System;
using UnityEngine;

namespace Sysavan.MiniGames.ThreeAddends
{
    [Serializable]
    public class ColorsThreeAddends
    {
        public Color Default = Color.white;
        public Color True = Color.green;
        public Color False = Color.red;
        public Color Select = Color.yellow;
    }
}
