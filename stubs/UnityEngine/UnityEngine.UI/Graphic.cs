// Stand-in for Unity's Graphic: a UI element's colour and material, its place in its canvas and the hit test on its
// rectangle; colour fades run on its CanvasRenderer over frames. Nothing is drawn, so rebuilds and dirty marks do nothing.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultUIMaterial;
        Material assignedMaterial;
        Coroutine fade;

        public static Material defaultGraphicMaterial
        {
            get { return defaultUIMaterial ?? (defaultUIMaterial = new Material("Default UI Material")); }
        }

        public virtual Color color { get; set; } = Color.white;
        /// <summary>Whether pointer raycasts hit this graphic.</summary>
        public bool raycastTarget { get; set; } = true;
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material { get { return assignedMaterial ?? defaultMaterial; } set { assignedMaterial = value; } }
        public virtual Material materialForRendering { get { return material; } }
        public virtual Texture mainTexture { get { return material != null ? material.mainTexture : null; } }

        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public int depth
        {
            get
            {
                // Counts this graphic's place among the canvas's active graphics in hierarchy
                // order, while Unity reads the CanvasRenderer's absoluteDepth, which is set only
                // when the canvas is drawn.
                Canvas c = canvas;
                return c == null ? -1 : System.Array.IndexOf(c.GetComponentsInChildren<Graphic>(), this);
            }
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            Color from = canvasRenderer.GetColor();
            if (!useAlpha) targetColor.a = from.a;
            Fade(from, targetColor, duration, ignoreTimeScale);
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color from = canvasRenderer.GetColor();
            Color to = from;
            to.a = alpha;
            Fade(from, to, duration, ignoreTimeScale);
        }

        void Fade(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            if (fade != null) StopCoroutine(fade);
            fade = null;
            if (duration <= 0f || !isActiveAndEnabled) canvasRenderer.SetColor(to);
            else fade = StartCoroutine(Fading(from, to, duration, ignoreTimeScale));
        }

        IEnumerator Fading(Color from, Color to, float duration, bool ignoreTimeScale)
        {
            for (float t = 0f; t < duration;)
            {
                yield return null;
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                canvasRenderer.SetColor(Color.Lerp(from, to, t / duration));
            }
            fade = null;
        }

        /// <summary>
        /// Always the plain rect; Unity snaps it to pixels when the canvas is pixel perfect.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return rectTransform.rect; }
        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!raycastTarget || !isActiveAndEnabled || !RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera)) return false;
            // Only filters on this object are asked, while Unity also walks up through the
            // parents' filters, such as a CanvasGroup that blocks raycasts.
            foreach (ICanvasRaycastFilter filter in GetComponents<ICanvasRaycastFilter>())
            {
                if (filter is Behaviour b && !b.isActiveAndEnabled) continue;
                if (!filter.IsRaycastLocationValid(sp, eventCamera)) return false;
            }
            return true;
        }

        public virtual void Rebuild(CanvasUpdate update) { }
        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
    }
}
