/*
 * Represents one answer slot built from Letter objects. Setting Length instantiates that many
 * Letter copies under Contents, and setting WordString writes each character into the Letter at
 * the same index. Length must therefore be set first, and the string must be no longer than
 * Letters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Sysavan.MiniGames.WordsTable
{
    public class Word : MonoBehaviour
    {
        public Letter LetterObject;
        public Transform Contents;
        public List<Letter> Letters;
        private string wordString;
        private int length;

        public string WordString
        {
            get => wordString;
            set
            {
                wordString = value;
                List<char> chars = wordString.ToCharArray().ToList();
                for (int i = 0; i < chars.Count; i++)
                {
                    Letters[i].Char = chars[i];
                }
            }
        }
        public int Length
        {
            get => length; set
            {
                length = value;
                // Appends rather than replaces, so setting Length twice adds new letters on top of
                // the existing ones.
                for (int i = 0; i < length; i++)
                {
                    Letters.Add(Instantiate(LetterObject, Contents));
                }
            }
        }
        public bool IsUsed { get; set; }


        public void AddNewLetter(Letter letter)
        {
            Letters.Add(letter);
        }


    }

}
