/*
 * Gives every trace point of a Traceable a one-unit quad drawn with a given material. The quad
 * mesh is built lazily on first use and kept in a static field. All trace points across all calls
 * therefore share that single Mesh instance, and only the material differs per call.
 */
using System;
using UnityEngine;
using InputModule;

namespace Exercise.Dot
{
    internal static class DotHelpers
    {
        /// <summary>
        /// Every trace point handled by CreateTracePointQuads points at this one mesh, so editing
        /// it changes all of them at once.
        /// </summary>
        private static Mesh quadMesh;

        /// <summary>
        /// Creates quads for each trace point
        /// </summary>
        /// <param name="traceable">The traceable to whose tracePoints the quads will be added</param>
        /// <param name="material">The material for the quads</param>
        public static void CreateTracePointQuads(Traceable traceable,Material material)
        {
            if (traceable == null)
            {
                throw new ArgumentNullException("traceable");
            }
            if (material == null)
            {
                throw new ArgumentNullException("material");    
            }

            // Both arguments are checked first, so a null argument throws before the shared mesh
            // is ever built.
            CreateMeshIfNonExisting();

            foreach (GameObject tracePoint in traceable.GetTracePoints())
            {
                // Existing MeshFilter and MeshRenderer components are reused, so calling this
                // again on the same traceable only swaps the mesh and material and adds no extra
                // components.
                MeshFilter mf = tracePoint.GetComponent<MeshFilter>();
                if (mf == null)
                {
                    mf = tracePoint.AddComponent<MeshFilter>();
                }
                mf.sharedMesh = quadMesh;

                MeshRenderer mr = tracePoint.GetComponent<MeshRenderer>();
                if (mr == null)
                {
                    mr = tracePoint.AddComponent<MeshRenderer>();
                }
                mr.sharedMaterial = material;
            }
        }

        private static void CreateMeshIfNonExisting()
        {
            if (quadMesh == null)
            {
                quadMesh = new Mesh();
                // A 1x1 quad in the XY plane centred on the origin. Triangles 0,1,2 and 1,0,3
                // split it along the diagonal from (-0.5,-0.5) to (0.5,0.5). Each UV matches its
                // vertex's corner, so (0.5,0.5) gets (1,1) and (-0.5,-0.5) gets (0,0).
                quadMesh.vertices = new Vector3[] {
                                                    new Vector3(-0.5f,-0.5f,0),
                                                    new Vector3(0.5f,0.5f,0), 
                                                    new Vector3(0.5f,-0.5f,0), 
                                                    new Vector3(-0.5f,0.5f,0)
                                                };    
                quadMesh.triangles = new int[]  { 0,1,2,1,0,3};
                quadMesh.normals = new Vector3[]
                {
                    new Vector3(0,0,-1), new Vector3(0,0,-1),
                    new Vector3(0,0,-1), new Vector3(0,0,-1)  
                };
                quadMesh.uv = new Vector2[]
                {
                    new Vector2(0,0),new Vector2(1,1),
                    new Vector2(1,0),new Vector2(0,1)
                };
                quadMesh.name = "TracePointQuad";
                // Bounds are recomputed from the vertices just set, so the renderer's bounds cover
                // the whole quad.
                quadMesh.RecalculateBounds();
            }
        }
    }
}
