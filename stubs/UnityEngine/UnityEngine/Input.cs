// Stand-in for Unity's legacy Input: the device is a touch screen, as the tablets the app runs on; no touches come in
// unless a caller sets them (SetTouches), there is a mouse once a caller sets one (SetMouse), and a key (the Android
// back key is Escape) goes down only when a caller presses it (SetKeyDown).
namespace UnityEngine
{
    public static class Input
    {
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;

        static Touch[] currentTouches = new Touch[0];
        static bool hasMouse;
        static Vector2 mouse;
        static bool mouseButton;
        static int mouseDownFrame = -1;
        static int mouseUpFrame = -1;
        static KeyCode keyDown;
        static int keyDownFrame = -1;

        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }
        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }

        public static bool mousePresent { get { return hasMouse; } }
        public static Vector3 mousePosition { get { return mouse; } }

        /// <summary>Whether the button is held (only the left button, 0, is there).</summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouseButton; }

        /// <summary>Whether the button went down in this frame.</summary>
        public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && mouseDownFrame == Time.frameCount; }

        /// <summary>Whether the key went down in this frame.</summary>
        public static bool GetKeyDown(KeyCode key) { return key == keyDown && keyDownFrame == Time.frameCount; }

        /// <summary>Whether the button was let go in this frame.</summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseButton && mouseUpFrame == Time.frameCount; }

        // Stand-in only, no Unity counterpart: what the device reports from the next frame on.

        /// <summary>The touches of the next frames, until set again (none to lift every finger).</summary>
        public static void SetTouches(params Touch[] touches) { currentTouches = (Touch[])touches.Clone(); }

        /// <summary>A mouse at the position with the left button held or not; a press counts as down (a release as up) in
        /// the next frame.</summary>
        public static void SetMouse(Vector2 position, bool leftButton)
        {
            hasMouse = true;
            mouse = position;
            if (leftButton && !mouseButton) mouseDownFrame = Time.frameCount + 1;
            if (!leftButton && mouseButton) mouseUpFrame = Time.frameCount + 1;
            mouseButton = leftButton;
        }

        /// <summary>A key that goes down in the next frame (and is let go after it).</summary>
        public static void SetKeyDown(KeyCode key)
        {
            keyDown = key;
            keyDownFrame = Time.frameCount + 1;
        }

        /// <summary>No touches, no mouse and no key, as a fresh player has.</summary>
        internal static void Clear()
        {
            currentTouches = new Touch[0];
            hasMouse = mouseButton = false;
            mouseDownFrame = mouseUpFrame = keyDownFrame = -1;
        }

        public static bool simulateMouseWithTouches { get; set; } = true;

        /// <summary>The device's gyroscope: a device held still.</summary>
        public static Gyroscope gyro { get; } = new Gyroscope();
    }
}
