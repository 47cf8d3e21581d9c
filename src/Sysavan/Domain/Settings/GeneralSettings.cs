/*
 * Entity holding music and sound-effect volumes, both starting at 1.0, that raise change events
 * carrying the old and new values.
 */
using System;

namespace Sysavan.Domain.Settings
{
    public class GeneralSettings: Entity
    {
        /// <summary>
        /// Handlers receive (oldValue, newValue) and run only when the stored value actually
        /// changes.
        /// </summary>
        public event Action<float, float> musicVolumeChanged;
        public event Action<float, float> soundEffectVolumeChanged;

        private float _musicVolume = 1.0F;
        private float _soundEffectVolume = 1.0F;

        public float musicVolume
        {
            get => _musicVolume;
            set
            {
                // Exact float comparison: assigning the current value raises nothing, and any
                // different value is stored without range checks and reported.
                if (_musicVolume == value)
                    return;

                var oldValue = _musicVolume;
                _musicVolume = value;
                musicVolumeChanged?.Invoke(oldValue, value);
            }
        }

        public float soundEffectVolume
        {
            get => _soundEffectVolume;
            set
            {
                if (_soundEffectVolume == value)
                    return;

                var oldValue = _soundEffectVolume;
                _soundEffectVolume = value;
                soundEffectVolumeChanged?.Invoke(oldValue, value);
            }
        }
    }
}
