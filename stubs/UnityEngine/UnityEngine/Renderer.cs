// Stand-in for Unity's Renderer: the materials of a shown object and the world-space box around it; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials = new Material[0];

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = value == null ? new Material[0] : new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        /// <summary>The box around what the renderer shows, in world space.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                var world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -1f : 1f, (i & 2) == 0 ? -1f : 1f, (i & 4) == 0 ? -1f : 1f);
                    world.Encapsulate(new Bounds(transform.TransformPoint(local.center + Vector3.Scale(local.extents, corner)), Vector3.zero));
                }
                return world;
            }
        }

        /// <summary>The box around what the renderer shows, in its object's space.</summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
    }
}
