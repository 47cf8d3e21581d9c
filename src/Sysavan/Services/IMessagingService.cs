/*
 * Builds, encodes and decodes chat messages, which are either text or stickers, and holds sticker
 * lookups. Packs are keyed by an int id, single stickers are keyed by id, and a separate
 * unsupportedSticker descriptor is also kept. Encode and Decode convert between a MessageModel and
 * a raw string. LoadStickers takes a path.
 */
using Sysavan.Services.Models.Messaging;
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.Services
{
    public interface IMessagingService
    {
        Dictionary<int, StickerDescriptor[]> stickerPacks { get; }
        Dictionary<int, StickerDescriptor> stickers { get; }
        StickerDescriptor unsupportedSticker { get; }
        MessageModel CreateStickerModel(int id);
        MessageModel CreateTextModel(string text);
        MessageModel Decode(string rawData);
        string Encode(MessageModel message);
        string EncodeSticker(int id);
        string EncodeText(string text);
        Dictionary<int, StickerDescriptor[]> GetAvailableStickerPacks();
        Sprite GetPackIcon(int packId);
        StickerDescriptor GetSticker(int id);
        int GetStickerIdFromMessage(MessageModel model);
        string GetTextFromMessage(MessageModel model);
        void LoadStickers(string path);
    }
}
