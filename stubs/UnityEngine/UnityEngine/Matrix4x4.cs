// Stand-in for Unity's Matrix4x4: a 4x4 transformation matrix, rows by columns.
namespace UnityEngine
{
    public struct Matrix4x4
    {
        readonly float[,] m;

        Matrix4x4(float[,] values) { m = values; }

        public float this[int row, int column] { get { return m[row, column]; } }

        /// <summary>The matrix that scales, then rotates, then translates.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 x = q * new Vector3(s.x, 0f, 0f), y = q * new Vector3(0f, s.y, 0f), z = q * new Vector3(0f, 0f, s.z);
            return new Matrix4x4(new float[,] { { x.x, y.x, z.x, pos.x }, { x.y, y.y, z.y, pos.y }, { x.z, y.z, z.z, pos.z }, { 0f, 0f, 0f, 1f } });
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z, m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z, m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z);
        }
    }
}
