/*
 * Shows a single character: assigning Char replaces the label text with it.
 */
using TMPro;
using UnityEngine;

namespace Sysavan.MiniGames.View
{
    public class LetterHouseView : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public char Char
        {
            set { Text.text = value.ToString(); }
        }
    }
}
