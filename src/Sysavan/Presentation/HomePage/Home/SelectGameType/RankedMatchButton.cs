/*
 * Holds the clickable button and price label for one ranked-match entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sysavan.Presentation.HomePage.Home.SelectGameType
{
    public class RankedMatchButton : MonoBehaviour
    {
        public Button button;
        public TextMeshProUGUI priceText;
    }
}
