/*
 * Looks up an audio descriptor by name, ignoring case.
 */
using System.Linq;

namespace Sysavan.Presentation.Audios
{
	[System.Serializable]
	public class AudioDatabase
	{
		public AudioDescriptor[] audioDescriptors;

		public AudioDescriptor Get(string name)
		{
			// Returns null when nothing matches; throws when two descriptors share a name.
			return audioDescriptors.SingleOrDefault(a => a.name.ToLower() == name.ToLower());
		}
	}
}
