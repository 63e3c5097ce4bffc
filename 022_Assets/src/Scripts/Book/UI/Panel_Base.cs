/*
 * Base for UI panels that, one frame-end after each enable, forces the fonts of a chosen set of
 * Text components to re-render their characters. Subclasses show and hide themselves through
 * SetActive, and enabling the object is what starts the rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym
{
    public abstract class Panel_Base : MonoBehaviour
    {
        /// <summary>
        /// Texts whose font textures are refreshed on enable; several texts may share one font.
        /// </summary>
        [SerializeField] private Text[] textToRebuild;

        public bool Active
        {
            get
            {
                // True only when this object and all of its parents are active.
                return gameObject.activeInHierarchy && gameObject.activeSelf;
            }
        }

        /// <summary>
        /// Subclasses that override this must call the base version or the font rebuild no longer
        /// runs.
        /// </summary>
        protected virtual void OnEnable()
        {
            StartCoroutine(RebuildCoroutine());
        }

        public void SetActive(bool state)
        {
            // Skips the call when the object is already in the requested state.
            if (state != gameObject.activeSelf)
            {
                gameObject.SetActive(state);
            }
        }

        private IEnumerator RebuildCoroutine()
        {
            // Waits for the end of the frame so the rebuild runs after the panel's first layout
            // and render.
            yield return new WaitForEndOfFrame();

            if (textToRebuild.Length > 0)
            {
                List<Font> fonts = new List<Font>();

                foreach (Text text in textToRebuild)
                {
                    // Collects each distinct font once, so a font shared by three texts is cleared
                    // only once.
                    if (fonts.Contains(text.font) == false)
                    {
                        fonts.Add(text.font);
                    }
                }

                Debug.Log("rebuilding font atlas for " + fonts.Count + " font(s)");
                
                foreach (Font font in fonts)
                {
                    // Clears every collected font's character info before any text requests its
                    // characters again.
                    font.characterInfo = null;
                }

                foreach (Text text in textToRebuild)
                {
                    // Adds this text's characters at its size and style to the font texture, then
                    // makes the Text regenerate against the updated texture.
                    text.font.RequestCharactersInTexture(text.text, text.fontSize, text.fontStyle);
                    text.FontTextureChanged();
                }
            }
            yield return null;
        }
    }
}
