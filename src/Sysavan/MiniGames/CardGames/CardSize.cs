/*
 * Computes a card cell size for an x-by-y grid on a screen RectTransform and returns it under the
 * Width and Height keys. When the grid fits at the base size, that size is kept. Otherwise the
 * side that overflows, or the one overflowing by a larger share of the screen, is fitted exactly.
 * The other side is then scaled by the same ratio so the card keeps its aspect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sysavan.MiniGames.CardGames
{
    public class CardSize
    {
        public static string keyWidth = "Width";
        public static string keyHeight = "Height";

        public Dictionary<string, float> GetSize(
            float width, float height,
            int x, int y,
            float paddingX, float paddingY,
            GameObject screen)
        {
            // The screen object must carry a RectTransform, or the cast throws.
            RectTransform gameScreen = (RectTransform) screen.transform;

            float moreWidth = 1f;
            float moreHeight = 1f;

            // Padding is counted on both sides of every card, so x columns need x + 1 gaps.
            float cardsWidth = width * x + paddingX * (1 + x);
            float cardsHeight = height * y + paddingY * (1 + y);

            float screenWidth = gameScreen.rect.width;
            float screenHeight = gameScreen.rect.height;

            float remainingWidth = screenWidth - cardsWidth;
            float remainingHeight = screenHeight - cardsHeight;

            Dictionary<string, float> keyValues = new Dictionary<string, float>();

            if (remainingWidth >= 0f && remainingHeight >= 0f)
            {
                // moreHeight and moreWidth are both 1, so the scale is 1 and the base size comes
                // back unchanged.
                float scale = moreHeight / moreWidth;
                keyValues.Add(keyWidth, width * scale);
                keyValues.Add(keyHeight, height * scale);
            }
            else if (remainingWidth < 0f && remainingHeight < 0f)
            {
                var widthPercentage = (Mathf.Abs(remainingWidth) / screenWidth) * 100f;
                var heightPercentage = (Mathf.Abs(remainingHeight) / screenHeight) * 100f;

                if (widthPercentage >= heightPercentage)
                {
                    WidthThenHeight(width, height, x, paddingX, screenWidth, keyValues);
                }
                else
                {
                    HeightThenWidth(width, height, y, paddingY, screenHeight, keyValues);
                }
            }
            else if (remainingWidth < 0f && remainingHeight >= 0f)
            {
                WidthThenHeight(width, height, x, paddingX, screenWidth, keyValues);
            }
            else if (remainingWidth >= 0f && remainingHeight < 0f)
            {
                HeightThenWidth(width, height, y, paddingY, screenHeight, keyValues);
            }

            return keyValues;
        }

        static void WidthThenHeight(
            float width, float height,
            int x, float paddingX,
            float screenWidth,
            Dictionary<string, float> keyValues)
        {
            // Example: with screenWidth 800, x 4, paddingX 10, width 201 and height 230, widthX =
            // (800 − 50) / 4 = 187.5. The ratio is 187.5 / 201 ≈ 0.933, so the height is ≈ 214.6.
            // The 100f factors cancel, leaving widthX / width.
            float widthX = (screenWidth - paddingX * (1 + x)) / x;
            keyValues.Add(keyWidth, widthX);
            float percentageWidthX = (100f * widthX / width) / 100f;

            float heightX = height * percentageWidthX;
            keyValues.Add(keyHeight, heightX);
        }

        static void HeightThenWidth(
            float width, float height,
            int y, float paddingY, float screenHeight,
            Dictionary<string, float> keyValues)
        {
            // Mirror of WidthThenHeight: fits y rows with y + 1 gaps into the screen height and
            // scales the width by the same ratio.
            float heightY = (screenHeight - paddingY * (1 + y)) / y;
            keyValues.Add(keyHeight, heightY);
            float percentageHeightY = (100f * heightY / height) / 100f;

            float widthY = width * percentageHeightY;
            keyValues.Add(keyWidth, widthY);
        }
    }
}
