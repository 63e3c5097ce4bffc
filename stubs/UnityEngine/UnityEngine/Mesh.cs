// Stand-in for Unity's Mesh: vertex data (positions, normals, UVs, colours, bone weights), bind poses and triangles,
// copied in and out as arrays as Unity does; its bounds enclose its vertices. Nothing is uploaded or drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] vertexData = new Vector3[0];
        Vector3[] normalData = new Vector3[0];
        Vector2[] uvData = new Vector2[0];
        Color[] colorData = new Color[0];
        BoneWeight[] boneWeightData = new BoneWeight[0];
        Matrix4x4[] bindposeData = new Matrix4x4[0];
        int[] triangleData = new int[0];

        public Mesh() { name = ""; }

        static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }

        public int vertexCount { get { return vertexData.Length; } }

        /// <summary>Setting the vertices fits the bounds to them.</summary>
        public Vector3[] vertices { get { return Copy(vertexData); } set { vertexData = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(normalData); } set { normalData = Copy(value); } }
        public Vector2[] uv { get { return Copy(uvData); } set { uvData = Copy(value); } }
        public Color[] colors { get { return Copy(colorData); } set { colorData = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(boneWeightData); } set { boneWeightData = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(bindposeData); } set { bindposeData = Copy(value); } }

        /// <summary>Triangles index the vertices; a list with an index past them is refused, as Unity does.</summary>
        public int[] triangles
        {
            get { return Copy(triangleData); }
            set
            {
                int[] list = Copy(value);
                if (list.Any(i => i < 0 || i >= vertexData.Length))
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return;
                }
                triangleData = list;
            }
        }

        public Bounds bounds { get; set; }

        public void MarkDynamic() { }

        public void RecalculateBounds()
        {
            if (vertexData.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = vertexData[0], max = vertexData[0];
            foreach (Vector3 v in vertexData) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex normal is the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexData.Length];
            for (int i = 0; i + 2 < triangleData.Length; i += 3)
            {
                int a = triangleData[i], b = triangleData[i + 1], c = triangleData[i + 2];
                Vector3 face = Vector3.Cross(vertexData[b] - vertexData[a], vertexData[c] - vertexData[a]);
                sums[a] += face;
                sums[b] += face;
                sums[c] += face;
            }
            normalData = sums.Select(n => n.normalized).ToArray();
        }
    }
}
