/*
 * Eight avatar part kinds, from hair through background.
 */
namespace Sysavan.Presentation.Avatars
{
  public enum AvatarPartType
  {
    Hair,
    Eye,
    Mouth,
    Nose,
    Face,
    Clothe,
    Glasses,
    Background
  }
}
