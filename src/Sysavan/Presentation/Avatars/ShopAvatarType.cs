/*
 * Five avatar states in the shop, including currency kinds.
 */
namespace Sysavan.Presentation.Avatars
{
  public enum ShopAvatarType
  {
    Set,
    Bought,
    SoftCurrency,
    HardCurrency,
    Lock
  }
}
