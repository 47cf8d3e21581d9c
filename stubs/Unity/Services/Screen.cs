// Stand-in for UnityEngine (Unity engine): Screen and Resolution (a portrait phone screen, settable by the host).
namespace UnityEngine
{
    public partial struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public sealed partial class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
    }
}
