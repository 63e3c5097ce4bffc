// Stand-in for Unity's RectOffset: offsets of a rectangle's edges (the top and bottom ones that layouts set here).
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int top { get; set; }
        public int bottom { get; set; }
    }
}
