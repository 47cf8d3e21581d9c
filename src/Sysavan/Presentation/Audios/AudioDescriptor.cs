/*
 * Inspector-editable description of one audio clip: its name, type, clip, volume (default 1) and
 * looping flag.
 */
using UnityEngine;

namespace Sysavan.Presentation.Audios
{
	[System.Serializable]
	public class AudioDescriptor
	{
		public string name;
		public AudioType type;
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
	}
}
