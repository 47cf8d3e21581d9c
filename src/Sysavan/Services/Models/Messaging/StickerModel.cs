/*
 * Sticker reference that carries only its integer id.
 */
namespace Sysavan.Services.Models.Messaging
{
    public class StickerModel
    {
        public int id { get; set; }
    }
}
