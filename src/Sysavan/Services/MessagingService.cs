/*
 * Builds, encodes and decodes chat messages carrying either text or a sticker, and loads the
 * sticker sprites those messages refer to. A MessageModel holds a type plus a JSON string for its
 * payload, so encoding produces JSON whose value field is itself serialized JSON.
 * GetStickerIdFromMessage and GetTextFromMessage undo that inner layer. Decode falls back to a
 * legacy plain-string format when the input is not JSON. LoadStickers must run before any sticker
 * lookup, because it fills the sticker, pack and fallback members those lookups read.
 */
using Sysavan.Core;
using Sysavan.Core.Json;
using Sysavan.Services.Models.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sysavan.Services
{
    public class MessagingService : IMessagingService
    {
        /// <summary>
        /// Exclusive lower bound of the negative pack ids that are offered to every account.
        /// </summary>
        const int UnsupportedStickerPackId = -1000;
        /// <summary>
        /// Sticker id of the fallback sprite. LoadStickers throws KeyNotFoundException if no loaded
        /// sprite has this id.
        /// </summary>
        const int UnsupportedStickerId = -1000;

        public Dictionary<int, StickerDescriptor[]> stickerPacks { get; private set; }
        public Dictionary<int, StickerDescriptor> stickers { get; private set; }
        public StickerDescriptor unsupportedSticker { get; private set; }

        readonly IAccountService _accountService;

        IJsonService _jsonService;
        IShopsService _shopsService;

        public MessagingService(
            IJsonService jsonService, 
            IShopsService shopsService,
            IAccountService accountService)
        {
            _jsonService = jsonService;
            _shopsService = shopsService;
            _accountService = accountService;
        }

        public MessageModel CreateStickerModel(int id)
        {
            return new MessageModel()
            {
                type = MessageType.Sticker,
                value = _jsonService.Serialize(new StickerModel()
                {
                    id = id
                })
            };
        }

        /// <summary>
        /// Text passes through StripSurrogatePairs here, whereas LegacyDecode keeps raw text
        /// unchanged.
        /// </summary>
        public MessageModel CreateTextModel(string text)
        {
            return new MessageModel()
            {
                type = MessageType.Text,
                value = _jsonService.Serialize(new TextModel()
                {
                    text = StringUtils.StripSurrogatePairs(text)
                })
            };
        }

        /// <summary>
        /// Only System.Text.Json.JsonException sends the input down the legacy path; any other
        /// exception propagates.
        /// </summary>
        public MessageModel Decode(string rawData)
        {
            MessageModel model = null;
            try
            {
                model = _jsonService.Deserialize<MessageModel>(rawData);
            }
            catch (System.Text.Json.JsonException)
            {
                return LegacyDecode(rawData);
            }
            return model;
        }

        public string Encode(MessageModel message)
        {
            return _jsonService.Serialize(message);
        }

        public string EncodeSticker(int id)
        {
            return _jsonService.Serialize(CreateStickerModel(id));
        }

        public string EncodeText(string text)
        {
            return _jsonService.Serialize(CreateTextModel(text));
        }

        public Dictionary<int, StickerDescriptor[]> GetAvailableStickerPacks()
        {
            // && binds tighter than ||, so a pack is offered when its id lies strictly between
            // -1000 and 0, or when the account's pack list contains it. For example, pack -3 is
            // always offered, while pack 7 and pack -1000 are offered only if listed.
            return stickerPacks.Where(p => p.Key < 0 && p.Key > UnsupportedStickerPackId || (_accountService.data.stickerPacks != null && _accountService.data.stickerPacks.Contains(p.Key))).ToDictionary(key => key.Key, element => element.Value);
        }

        public Sprite GetPackIcon(int packId)
        {
            // Each pack's array is sorted by sticker id, so the icon is the sprite of the
            // lowest-id sticker.
            return stickerPacks[packId].First().sprite;
        }

        public StickerDescriptor GetSticker(int id)
        {
            // An unknown id maps to the fallback sticker instead of throwing.
            if (!stickers.TryGetValue(id, out StickerDescriptor sticker))
            {
                return unsupportedSticker;
            }

            return sticker;
        }

        public int GetStickerIdFromMessage(MessageModel model)
        {
            if (model.type == MessageType.Sticker)
            {
                var sticker = _jsonService.Deserialize<StickerModel>(model.value);
                return sticker.id;
            }

            // A message of any other type throws ArgumentException, so callers should check the
            // type first.
            throw new ArgumentException();
        }

        public string GetTextFromMessage(MessageModel model)
        {
            if (model.type == MessageType.Text)
            {
                var text = _jsonService.Deserialize<TextModel>(model.value);
                return text.text;
            }

            throw new ArgumentException();
        }

        public void LoadStickers(string path)
        {
            Resources.UnloadUnusedAssets();
            // Each sprite name must end in an integer after its last underscore. Two sprites with
            // the same id make ToDictionary throw ArgumentException.
            stickers = Resources.LoadAll<Sprite>(path).ToDictionary(sprite => ExtractStickerId(sprite.name), sprite =>
            new StickerDescriptor()
            {
                id = ExtractStickerId(sprite.name),
                packId = ExtractStickerPackId(sprite.name),
                sprite = sprite
            });

            // Sorting by pack and then by id before grouping leaves each pack's array in id order,
            // because GroupBy keeps source order within each group.
            stickerPacks = stickers.OrderBy(sticker => sticker.Value.packId).ThenBy(sticker => sticker.Value.id).GroupBy(group => group.Value.packId)
                .ToDictionary(keySelector: group => group.Key, elementSelector: group => group.Select(g => g.Value).ToArray());

            unsupportedSticker = stickers[UnsupportedStickerId];
        }

        int ExtractStickerId(string name)
        {
            // For example, "s_4_12" gives 12, the text after the last underscore.
            var index = name.LastIndexOf('_');
            return int.Parse(name.Substring(index + 1, name.Length - index - 1));
        }

        int ExtractStickerPackId(string name)
        {
            // Takes the text between the first and last underscore, so "s_4_12" gives 4. With
            // fewer than two underscores the Substring length is negative and the call throws.
            var firstUnderscore = name.IndexOf('_');
            var lastUnderscore = name.LastIndexOf('_');

            return int.Parse(name.Substring(firstUnderscore + 1, lastUnderscore - firstUnderscore - 1));
        }

        MessageModel LegacyDecode(string rawData)
        {
            var isTwoPack = rawData.StartsWith("PackTwo");
            if (rawData.StartsWith("PackOne") || isTwoPack)
            {
                // Both prefixes are seven characters long, so starting at 8 also skips the
                // character after the prefix. For example, "PackOne_5" gives id 5.
                var stickerId = int.Parse(rawData.Substring(8, rawData.Length - 8));

                if (isTwoPack)
                {
                    // Ids from the second pack are shifted by 100, so "PackTwo_5" becomes sticker
                    // 105.
                    stickerId += 100;
                }

                return new MessageModel()
                {
                    type = MessageType.Sticker,
                    value = _jsonService.Serialize(new StickerModel()
                    {
                        id = stickerId
                    })
                };
            }

            // Any other legacy string is treated as text and kept as it is.
            return new MessageModel()
            {
                type = MessageType.Text,
                value = _jsonService.Serialize(new TextModel()
                {
                    text = rawData
                })
            };
        }
    }
}
