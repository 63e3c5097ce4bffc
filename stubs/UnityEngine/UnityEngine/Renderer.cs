// Stand-in for Unity's Renderer: the materials and render settings of a shown object; nothing is drawn. Reading
// material gives the renderer its own copy of a shared material the first time, as Unity does. bounds is the
// world-space box around what it shows.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        bool ownCopy;

        public Material sharedMaterial { get { return shared; } set { shared = value; ownCopy = false; } }

        /// <summary>The renderer's own material; a renderer without one gets a default material.</summary>
        public Material material
        {
            get
            {
                if (shared == null) shared = new Material(Shader.Find("Standard"));
                else if (!ownCopy) shared = new Material(shared);
                ownCopy = true;
                return shared;
            }
            set { sharedMaterial = value; }
        }

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public bool receiveShadows { get; set; } = true;

        public Bounds bounds { get { return ToWorld(LocalBounds()); } }

        /// <summary>The box around what the renderer shows, in its object's space.</summary>
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }

        Bounds ToWorld(Bounds local)
        {
            Vector3 e = local.extents;
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                min = Vector3.Min(min, corner);
                max = Vector3.Max(max, corner);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}
