// Stand-in for Unity's Gyroscope: the device's gyroscope, held still (no rotation); enabled is kept as set.
namespace UnityEngine
{
    public class Gyroscope
    {
        internal Gyroscope() { }

        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
    }
}
