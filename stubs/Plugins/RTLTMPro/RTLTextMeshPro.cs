// Stand-in for RTL TextMeshPro (RTLTMPro): the text stays as given; Persian letter shaping and right-to-left ordering are only rendering.
using TMPro;
using UnityEngine;

namespace RTLTMPro
{
    public class RTLTextMeshPro : TextMeshProUGUI
    {
        [SerializeField] protected bool preserveNumbers;
        [SerializeField] protected bool farsi = true;
        [SerializeField] protected bool forceFix;

        public string OriginalText => m_text;
        public bool PreserveNumbers { get => preserveNumbers; set => preserveNumbers = value; }
        public bool Farsi { get => farsi; set => farsi = value; }
        public bool ForceFix { get => forceFix; set => forceFix = value; }
    }
}
