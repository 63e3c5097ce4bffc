// Stand-in for Unity's Bounds: an axis-aligned box given by its centre and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

        public Vector3 center { get; set; }
        public Vector3 extents { get; set; }
        public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
    

        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
}
}
