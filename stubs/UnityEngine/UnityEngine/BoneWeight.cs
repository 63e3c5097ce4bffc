// Stand-in for Unity's BoneWeight: the four bones (indices into a renderer's bones) and weights that skin a vertex.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoneWeight
    {
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
        public float weight0, weight1, weight2, weight3;
    }
}
