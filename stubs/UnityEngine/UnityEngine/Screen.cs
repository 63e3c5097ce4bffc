// Stand-in for Unity's Screen: a 1920x1080 display, the 16:9 view that the camera stand-in maps.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }

        /// <summary>The screen's pixels per inch, those of a desktop display.</summary>
        public static float dpi { get { return 96f; } }

        /// <summary>Seconds without touches before the screen dims (SleepTimeout.NeverSleep: never), kept as set.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
