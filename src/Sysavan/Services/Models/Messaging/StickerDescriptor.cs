/*
 * Sticker id, pack id and Unity sprite; only code in this assembly can set them.
 */
using UnityEngine;

namespace Sysavan.Services.Models.Messaging
{
    public class StickerDescriptor
    {
        public int id { get; internal set; }
        public int packId { get; internal set; }
        public Sprite sprite { get; internal set; }
    }
}
