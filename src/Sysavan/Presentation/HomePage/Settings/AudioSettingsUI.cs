/*
 * Audio settings page that binds two on/off slider buttons to the music and sound-effect volumes
 * in SettingsService's general settings. Start fills the sliders from the stored volumes and only
 * then subscribes, so the first assignment runs no handler. Each toggle writes 1 or 0 and plays a
 * feedback clip, and the settings are saved only when the page closes.
 */
using Sysavan.Core;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.Settings;
using Zenject;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class AudioSettingsUI : Page
    {
        public SliderButton musicSliderButton;
        public SliderButton sfxSliderButton;
        private SettingsService _settingsService;

        [Inject]
        public void InjectServices(SettingsService settingsService)
        {
            _settingsService = settingsService;
        }

        private void MusicSliderButton_onValueChanged(bool value)
        {
            // The volume is stored as 1 when on and 0 when off; no level in between is ever
            // written.
            _settingsService.generalSettings.musicVolume = value ? 1 : 0;
            AudioPlayer.instance.Play(value ? "AudioSliderActivate" : "AudioSliderDeactivate");
        }

        private void SfxSliderButton_onValueChanged(bool value)
        {
            _settingsService.generalSettings.soundEffectVolume = value ? 1 : 0;
            AudioPlayer.instance.Play(value ? "AudioSliderActivate" : "AudioSliderDeactivate");
        }

        private void Start()
        {
            // Only a volume of exactly 1 shows as on, so a stored 0.5 would display as off.
            musicSliderButton.value = _settingsService.generalSettings.musicVolume == 1;
            sfxSliderButton.value = _settingsService.generalSettings.soundEffectVolume == 1;
            musicSliderButton.onValueChanged += MusicSliderButton_onValueChanged;
            sfxSliderButton.onValueChanged += SfxSliderButton_onValueChanged;
        }

        public override void OnOpen(bool initial)
        {
            if (initial)
                gameObject.SetActive(true);
            else
                Close();
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            // Toggle changes are saved here, on close, not each time a toggle flips.
            _settingsService.Save();
            base.OnClose();
        }
    }
}
