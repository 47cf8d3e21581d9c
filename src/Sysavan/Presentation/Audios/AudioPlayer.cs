/*
 * Plays named clips from AudioDatabase on two AudioSources: music replaces the current clip, and
 * sound effects play as one-shots. The stored volume setting works only as an on/off switch when a
 * clip starts. Later volume changes from SettingsService are copied straight onto the sources. The
 * static instance points to this component from Awake until OnDestroy.
 */
using Sysavan.Presentation.Settings;
using UnityEngine;
using Zenject;

namespace Sysavan.Presentation.Audios
{
	public class AudioPlayer : MonoBehaviour
	{
		public static AudioPlayer instance;
		[SerializeField] public AudioSource musicAudioSource;
		[SerializeField] public AudioSource sfxAudioSource;
		private AudioDatabase _audioDatabase;
		private SettingsService _settingsService;

		[Inject]
		public void InjectServices(AudioDatabase audioDatabase, SettingsService settingsService)
		{
			_audioDatabase = audioDatabase;
			_settingsService = settingsService;

			// These handlers set the raw new volume, without the descriptor's own volume factor
			// that Play applies.
			_settingsService.musicVolumeChanged += (oldValue, newValue) => { musicAudioSource.volume = newValue; };
			_settingsService.soundEffectVolumeChanged += (oldValue, newValue) =>
				{ sfxAudioSource.volume = newValue; };
		}

		public bool IsPlay(string name)
		{
			var audioDescriptor = _audioDatabase.Get(name);
			// The name must exist in the database; otherwise the descriptor is null and reading
			// its type throws.
			switch (audioDescriptor.type)
			{
				case AudioType.Music:
					return musicAudioSource.clip == audioDescriptor.clip && musicAudioSource.isPlaying;
				case AudioType.SoundEffect:
					// One-shot effects keep no clip on the source, so this reports false.
					return false;
			}

			return false;
		}

		public void Pause()
		{
			musicAudioSource.Pause();
		}

		public void Play(string name)
		{
			var audioDescriptor = _audioDatabase.Get(name);
			switch (audioDescriptor.type)
			{
				case AudioType.Music:
					// Any setting other than exactly 1 mutes the clip: a descriptor volume of 0.8
					// gives 0.8 with a setting of 1 and 0 with a setting of 0.5.
					musicAudioSource.volume = audioDescriptor.volume *
					                          (_settingsService.generalSettings.musicVolume == 1 ? 1 : 0);
					musicAudioSource.clip = audioDescriptor.clip;
					musicAudioSource.loop = audioDescriptor.loop;
					musicAudioSource.Play();
					break;
				case AudioType.SoundEffect:
					sfxAudioSource.PlayOneShot(audioDescriptor.clip, audioDescriptor.volume *
					                                                 (_settingsService.generalSettings
						                                                 .soundEffectVolume == 1
						                                                 ? 1
						                                                 : 0));
					break;
			}
		}

		public void UnPause()
		{
			musicAudioSource.UnPause();
		}

		private void Awake()
		{
			// If several players exist, the last one to wake is the instance; OnDestroy clears it
			// no matter which player is stored.
			instance = this;
		}

		private void OnDestroy()
		{
			instance = null;
		}
	}
}
