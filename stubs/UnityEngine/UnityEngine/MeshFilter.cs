// Stand-in for Unity's MeshFilter: the mesh a MeshRenderer shows. Reading mesh gives the filter its own copy of a
// shared mesh the first time, as Unity does, so changing it leaves the shared mesh as it was.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool ownCopy;

        public Mesh sharedMesh { get { return shared; } set { shared = value; ownCopy = false; } }

        public Mesh mesh
        {
            get
            {
                if (shared == null) shared = new Mesh();
                else if (!ownCopy) shared = new Mesh { name = shared.name + " Instance", vertices = shared.vertices, normals = shared.normals, uv = shared.uv, colors = shared.colors, boneWeights = shared.boneWeights, bindposes = shared.bindposes, triangles = shared.triangles };
                ownCopy = true;
                return shared;
            }
            set { sharedMesh = value; }
        }
    }
}
