/*
 * Holds one shop entry's id, amount, price, sprite id and category, all set once by the
 * constructor.
 */
namespace Sysavan.Presentation.HomePage.Shops
{
    public class ShopItemModel
    {
        public int amount;
        public ShopItemCategory category;
        public int id;
        public int price;
        public int spriteId;
        public ShopItemModel(int id, int amount, int price, int pictureId, ShopItemCategory category)
        {
            this.id = id;
            this.amount = amount;
            this.price = price;
            // The constructor's pictureId argument is stored as spriteId.
            this.spriteId = pictureId;
            this.category = category;
        }
    }
}
