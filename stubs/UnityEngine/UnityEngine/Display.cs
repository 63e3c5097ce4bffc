// Stand-in for Unity's Display: the one display of the stand-in, the 1920x1080 screen.
namespace UnityEngine
{
    public class Display
    {
        public static Display[] displays { get; } = { new Display() };

        public int systemWidth { get { return Screen.width; } }
        public int systemHeight { get { return Screen.height; } }

        /// <summary>The point relative to the display it is on, the display's index in z; zero where there is only one display.</summary>
        public static Vector3 RelativeMouseAt(Vector3 inputMouseCoordinates) { return Vector3.zero; }
    }
}
