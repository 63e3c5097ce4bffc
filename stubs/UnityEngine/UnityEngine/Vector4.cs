// Stand-in for Unity's Vector4: four floats (a sprite's border: left, bottom, right, top).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector4 : IEquatable<Vector4>
    {
        public float x, y, z, w;

        public float sqrMagnitude { get { return x * x + y * y + z * z + w * w; } }

        /// <summary>
        /// Unity's Vector4 also has a near-equality ==; here only exact Equals.
        /// </summary>
        public bool Equals(Vector4 o) { return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w); }
        public override bool Equals(object other) { return other is Vector4 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(x, y, z, w); }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w); }
    }
}
