// Stand-in for Unity's RectOffset: the left, right, top and bottom offsets of a rectangle's edges.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
