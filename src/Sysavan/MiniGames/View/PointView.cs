/*
 * A grid cell image for the symmetry review, found by its RowColumn coordinates, whose write-only
 * flags turn the image on and choose its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.MiniGames.View
{
    public class PointView : MonoBehaviour
    {
        [System.Serializable]
        public class RowColumnClass
        {
            public int X;
            public int Y;
        }

        public RowColumnClass RowColumn;
        public Image Image;
        public Sprite DefaultSprite;
        public Sprite TrueSprite;
        public Sprite FalseSprite;
        public Sprite NotAnswer;

        public bool IsDefaultAnswer
        {
            set
            {
                Image.gameObject.SetActive(true);
                // Passing false only turns the image on and keeps its current sprite; IsNotAnswer
                // works the same way.
                if (value)
                {
                    Image.sprite = DefaultSprite;
                }
            }
        }

        public bool IsSelected
        {
            set
            {
                Image.gameObject.SetActive(true);
                // Unlike the other flags, both values change the sprite: true picks TrueSprite and
                // false picks FalseSprite.
                Image.sprite = value ? TrueSprite : FalseSprite;
            }
        }
        
        public bool IsNotAnswer
        {
            set
            {
                Image.gameObject.SetActive(true);
                if (value)
                {
                    Image.sprite = NotAnswer;
                }
            }
        }
    }
}
