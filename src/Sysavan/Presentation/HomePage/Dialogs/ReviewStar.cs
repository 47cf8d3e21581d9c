/*
 * Implements one clickable rating star whose selected state is stored only as the sprite its Image
 * shows. A click toggles the star, raises onClick and plays a sound. The shiny effect plays while
 * the star is selected and stops otherwise.
 */
using System;
using Sysavan.Presentation.Audios;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class ReviewStar : MonoBehaviour
    {

        // Fields
        private Button _button;
        private UIShiny _shinyEffect;
        private Image _starImage;
        public Sprite starOffSprite;
        public Sprite starOnSprite;


        // Properties
        public bool selected
        {
            // Compares the current sprite with starOnSprite, so any other sprite counts as
            // unselected.
            get => this._starImage.sprite == this.starOnSprite;
            set
            {
                // Changes are ignored while the component is disabled, so the sprite and the
                // effect keep their current state.
                if (!this.enabled)
                    return;
                this._starImage.sprite = value ? this.starOnSprite : this.starOffSprite;
                this.UpdateShinyEffectStatus();
            }
        }



        // Events
        public event Action onClick;
        // Methods
        private void Awake()
        {
            // The Image, Button and UIShiny all come from the same GameObject, and the last step
            // syncs the effect to the starting sprite.
            this._starImage = this.GetComponent<Image>();
            this._button = this.GetComponent<Button>();
            this._button.onClick.AddListener(() =>
            {
                this.selected = !this.selected;
                this.onClick?.Invoke();
                AudioPlayer.instance.Play("AudioClick");
            });
            this._shinyEffect = this.GetComponent<UIShiny>();
            this.UpdateShinyEffectStatus();
        }
        private void UpdateShinyEffectStatus()
        {
            if (this.selected)
                this._shinyEffect.Play();
            else
                this._shinyEffect.Stop();
        }

    }

}
