/*
 * Holds the sprite set for letter cells; LetterHouse shows Select on each chosen cell.
 */
using UnityEngine;
namespace Sysavan.MiniGames.WordsTable
{
    public class SpriteWordsTable : MonoBehaviour
    {
        public Sprite Default;
        public Sprite Select;
        public Sprite True;
        public Sprite False;
    }
}
