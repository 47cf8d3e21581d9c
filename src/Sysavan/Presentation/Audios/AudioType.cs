/*
 * Two audio categories: music and sound effects.
 */
namespace Sysavan.Presentation.Audios
{
  public enum AudioType
  {
    Music,
    SoundEffect
  }
}
