// Stand-in for Unity's legacy Input: the device is a touch screen, as the tablets the app runs on; its touches are
// those a caller sets (SetTouches), none until then.
namespace UnityEngine
{
    public static class Input
    {
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        // A touch screen has no mouse: none is present and its buttons and position read nothing.
        public static bool mousePresent { get { return false; } }
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }

        static Touch[] touches = new Touch[0];

        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        /// <summary>Stand-in only, no Unity counterpart: the touches on the screen this frame, as the device reports them.</summary>
        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }
    }
}
