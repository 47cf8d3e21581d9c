/*
 * Holds one displayed character, and setting Char also writes it into the TextMeshPro label.
 */
using TMPro;
using UnityEngine;
namespace Sysavan.MiniGames.WordsTable
{
    public class Letter : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        private char _char;
        public char Char
        {
            get => _char;
            set
            {
                _char = value;
                Text.text = _char.ToString();
            }
        }

    }
}
