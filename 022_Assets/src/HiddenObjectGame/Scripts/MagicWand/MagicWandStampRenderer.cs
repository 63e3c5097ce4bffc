/*
 * Draws a wand trail as separate UI stamps: every position passed to AddPosition becomes a new
 * RawImage under StampCanvas. Stamps build up until SetPage destroys them all and hands the page
 * to the base renderer. Each stamp takes its texture, material, colour and scale from the current
 * page where the page sets them, and from this renderer's fields otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym.MagicWand
{
    /// <summary>
    /// Draws the wand's trail as stamps on its canvas: each position a stamp with the page's stamp texture, material,
    /// colour and scale where the page overrides them, the renderer's own otherwise.
    /// </summary>
    public class MagicWandStampRenderer : MagicWandRenderer
    {
        public RectTransform StampCanvas;
        public Texture2D StampTexture;
        public Material StampMaterial;
        public Color StampColor = Color.white;
        public float StampScale = 1f;
        public Vector2 StampSize = new Vector2(32f, 32f);

        private readonly List<RawImage> stamps = new List<RawImage>();

        public override void AddPosition(Vector2 position) {
            var stamp = new GameObject("Stamp", typeof(RectTransform), typeof(RawImage)).GetComponent<RawImage>();
            stamp.transform.SetParent(StampCanvas, false);
            // The position is read in StampCanvas's anchored coordinates, because the stamp was
            // parented with worldPositionStays set to false.
            stamp.rectTransform.anchoredPosition = position;
            stamp.rectTransform.sizeDelta = StampSize;

            bool page = magicWandPage != null;
            stamp.texture = page && magicWandPage.StampTexture != null ? magicWandPage.StampTexture : StampTexture;
            stamp.material = page && magicWandPage.StampMaterial != null ? magicWandPage.StampMaterial : StampMaterial;
            stamp.color = page && magicWandPage.StampColor.HasValue ? magicWandPage.StampColor.Value : StampColor;
            // Scale multiplies the fixed StampSize; for example, a page StampScale of 2 makes a 32
            // by 32 stamp show at 64 by 64.
            stamp.transform.localScale = Vector3.one * (page && magicWandPage.StampScale.HasValue ? magicWandPage.StampScale.Value : StampScale);
            stamps.Add(stamp);
        }

        public override void SetPage(MagicWandPage page) {
            // The old trail is removed before the base switches pages, so its stamps do not carry
            // over onto the new page.
            stamps.ForEach(s => Destroy(s.gameObject));
            stamps.Clear();
            base.SetPage(page);
        }
    }
}
