/*
 * Holds the single GeneralSettings record read from the repository, creating and inserting a
 * default one when none is stored. It re-raises that record's music and sound effect volume
 * changes as its own events. Subscribers keep receiving changes after ClearCache swaps the
 * settings object, because the handlers are moved from the old object to the new one. Changes to
 * generalSettings reach storage only through Save or ClearCache.
 */
using System;
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Domain.Settings;

namespace Sysavan.Presentation.Settings
{
    public class SettingsService
    {
        public event Action<float, float> musicVolumeChanged;
        
        public event Action<float, float> soundEffectVolumeChanged;

        public GeneralSettings generalSettings { get; private set; }
        private readonly IRepository _repository;

        public SettingsService(IRepository repository)
        {
            _repository = repository;
            generalSettings = repository.GetAll<GeneralSettings>().FirstOrDefault();
            if (generalSettings == null)
            {
                generalSettings = new GeneralSettings();
                _repository.Insert(generalSettings);
            }
            generalSettings.musicVolumeChanged += OnMusicVolumeChanged;
            generalSettings.soundEffectVolumeChanged += OnSoundEffectVolumeChanged;
        }

        public void ClearCache()
        {
            generalSettings.musicVolumeChanged -= OnMusicVolumeChanged;
            generalSettings.soundEffectVolumeChanged -= OnSoundEffectVolumeChanged;
            var entityId = generalSettings.entityId;
            // Keeping the old entityId makes the following Update overwrite the stored record with
            // defaults rather than add a separate one.
            generalSettings = new GeneralSettings {entityId = entityId};
            generalSettings.musicVolumeChanged += OnMusicVolumeChanged;
            generalSettings.soundEffectVolumeChanged += OnSoundEffectVolumeChanged;
            _repository.Update(generalSettings);
        }

        public void Save()
        {
            _repository.Update(generalSettings);
        }

        private void OnMusicVolumeChanged(float oldValue, float newValue)
        {
            musicVolumeChanged?.Invoke(oldValue, newValue);
        }

        private void OnSoundEffectVolumeChanged(float oldValue, float newValue)
        {
            soundEffectVolumeChanged?.Invoke(oldValue, newValue);
        }
    }
}
