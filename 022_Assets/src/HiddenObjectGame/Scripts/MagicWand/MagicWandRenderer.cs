/*
 * Abstract base for wand trail renderers. Subclasses receive positions through AddPosition, while
 * the base keeps the current page and shows that page's action text only while this renderer is
 * active and enabled.
 */
using UnityEngine;

namespace Acronym.MagicWand
{
    public abstract class MagicWandRenderer : MonoBehaviour, IMagicWandPageClient
    {
        protected MagicWandPage magicWandPage;

        public abstract void AddPosition(Vector2 position);

        public virtual void SetPage(MagicWandPage page) {
            this.magicWandPage = page;
            RefreshPageText();
        }
        protected virtual void OnEnable() {
            RefreshPageText();
        }
        protected virtual void OnDisable() {
            RefreshPageText();
        }
        /// <summary>
        /// Runs on page change, enable and disable. isActiveAndEnabled is already false during
        /// OnDisable, so disabling hides the text.
        /// </summary>
        protected virtual void RefreshPageText() {
            if (magicWandPage != null && magicWandPage.ActionText != null) {
                magicWandPage.ActionText.SetActive(isActiveAndEnabled);
            }
        }
    }

}
