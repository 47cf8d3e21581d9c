
/*
 * Plain data for a shop avatar item: its part, cost, optional discount, group and arrangement, and
 * the level needed to unlock it.
 */
namespace Sysavan.Presentation.Avatars
{
	public class AvatarModel
	{
		public int? arrangement;
		public int avatarPartId;
		public int cost;
		public float? discountPercent;
		public int? groupId;
		public int id;
		public bool oneTimeOffer;
		public int requiredLevel;
		public ShopAvatarType type;
	}
}
