// Stand-in for Unity's Renderer: the materials and render settings of a shown object; nothing is drawn. Reading
// material gives the renderer its own copy of a shared material the first time, as Unity does. bounds is the
// world-space box around what it shows. A MaterialPropertyBlock set on it keeps values drawn over its materials'.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] materials = new Material[0];
        bool ownCopy;
        readonly MaterialPropertyBlock properties = new MaterialPropertyBlock();

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = value == null ? new Material[0] : new[] { value }; ownCopy = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = value == null ? new Material[0] : (Material[])value.Clone(); ownCopy = false; }
        }

        /// <summary>The renderer's own material; a renderer without one gets a default material.</summary>
        public Material material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new Material(Shader.Find("Standard"));
                else if (!ownCopy) sharedMaterial = new Material(sharedMaterial);
                ownCopy = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public bool receiveShadows { get; set; } = true;

        /// <summary>Copies the values this renderer draws with over its materials' into the block.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(properties); }

        /// <summary>Keeps a copy of the block's values, drawn over the materials' (an empty block: none).</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { this.properties.CopyFrom(properties); }

        /// <summary>The box around what the renderer shows, in world space.</summary>
        public Bounds bounds { get { return transform.TransformBounds(LocalBounds()); } }

        /// <summary>The box around what the renderer shows, in its object's space.</summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
    }
}
