// Stand-in for Unity's LayerMask: a bit per layer; the built-in layers have their Unity names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        [SerializeField]
        int m_Mask;


        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { m_Mask = bits }; }
    }
}
