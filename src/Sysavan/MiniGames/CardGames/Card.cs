/*
 * A card in the card games. Id picks its picture through CardPicture, IsOpen shows or hides that
 * picture, and State sets both clickability and a result overlay. A click calls the owning
 * CardGame's Select, and only a card in the Active state can be clicked.
 */
using Sysavan.MiniGames.CardGames.MemoryWheel;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.MiniGames.CardGames
{
    public class Card : MonoBehaviour
    {
        public Button Button;
        public Image Picture;
        public Image Forground;
        public Sprite Correct;
        public Sprite Wrong;
        public Sprite Missing;

        private int _id;
        private MemoryWheelButtonState _state;

        public CardGame CardGame { get; set; }
        public int Index { get; set; }

        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                Picture.sprite = CardPicture.SpritePicture(_id);
            }
        }

        public bool IsOpen
        {
            get => Picture.gameObject.activeSelf;
            set => Picture.gameObject.SetActive(value);
        }

        public MemoryWheelButtonState State
        {
            get => _state;
            set
            {
                _state = value;
                Button.interactable = value == MemoryWheelButtonState.Active;
                // Every state other than Correct and Wrong uses the Missing sprite; for Active and
                // Deactive the overlay is hidden on the next line anyway.
                Forground.sprite = value == MemoryWheelButtonState.Correct ? Correct : value == MemoryWheelButtonState.Wrong ? Wrong : Missing;
                Forground.gameObject.SetActive(value != MemoryWheelButtonState.Active && value != MemoryWheelButtonState.Deactive);
                // When a result overlay shows, the picture is revealed too, so a Missing card
                // displays the picture that was missed.
                if (Forground.gameObject.activeSelf)
                    IsOpen = true;
            }
        }

        private void Awake()
        {
            // The lambda reads CardGame only when the card is clicked, so CardGame must be
            // assigned before the first click.
            Button.onClick.AddListener(() => CardGame.Select(this));
        }
    }
}
