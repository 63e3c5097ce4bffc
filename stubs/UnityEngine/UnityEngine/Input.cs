// Stand-in for Unity's legacy Input: the device is a touch screen, as the tablets the app runs on; no touches come in.
namespace UnityEngine
{
    public static class Input
    {
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
    }
}
