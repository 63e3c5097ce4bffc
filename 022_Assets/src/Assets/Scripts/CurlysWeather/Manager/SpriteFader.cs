/*
 * Fades a SpriteRenderer by writing white with the wanted alpha under _Color in its material
 * property block, so the material stays as it is. Fade runs a coroutine on a hidden runner object,
 * made at first use and kept across scene loads. The fades map ties each renderer to its running
 * coroutine, so a new fade stops the old one. The coroutine starts from the current alpha, steps
 * toward the target each frame, then removes its entry and calls the end action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Fades sprites by the alpha of their material property block, over frames.
    /// A new fade of a sprite replaces the one it has.
    /// </summary>
    public static class SpriteFader
    {
        private const string COLOR = "_Color";

        private static Runner runner;
        private static readonly Dictionary<SpriteRenderer, Coroutine> fades = new Dictionary<SpriteRenderer, Coroutine>();
        /// <summary>
        /// One block serves every renderer; each use first reads the renderer's own block into it,
        /// so that renderer's other properties are kept.
        /// </summary>
        private static readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public static void SetAlphaToPropertyBlock(SpriteRenderer spriteRenderer, float alpha)
        {
            if (spriteRenderer == null)
            {
                return;
            }

            spriteRenderer.GetPropertyBlock(block);
            // RGB is always white, so only alpha is set and any earlier tint in _Color is
            // replaced.
            block.SetColor(COLOR, new Color(1f, 1f, 1f, alpha));
            spriteRenderer.SetPropertyBlock(block);
        }

        private static float GetAlphaFromPropertyBlock(SpriteRenderer spriteRenderer)
        {
            spriteRenderer.GetPropertyBlock(block);
            // An empty block means no alpha was written yet, so the renderer's own color alpha is
            // the starting value.
            return block.isEmpty ? spriteRenderer.color.a : block.GetColor(COLOR).a;
        }

        public static void FadeIn(SpriteRenderer spriteRenderer, float speed, float alpha, float delay, Action endAction = null)
        {
            Fade(spriteRenderer, speed, alpha, delay, endAction);
        }

        public static void FadeOut(SpriteRenderer spriteRenderer, float speed, float alpha = 0f, float delay = 0f, Action endAction = null)
        {
            Fade(spriteRenderer, speed, alpha, delay, endAction);
        }

        private static void Fade(SpriteRenderer spriteRenderer, float speed, float alpha, float delay, Action endAction)
        {
            if (spriteRenderer == null)
            {
                return;
            }

            if (runner == null)
            {
                runner = new GameObject("SpriteFader").AddComponent<Runner>();
                runner.gameObject.hideFlags = HideFlags.HideAndDontSave;
                UnityEngine.Object.DontDestroyOnLoad(runner.gameObject);
                // A new runner has no coroutines, so entries from a destroyed runner are dropped.
                fades.Clear();
            }

            Coroutine running;
            if (fades.TryGetValue(spriteRenderer, out running))
            {
                runner.StopCoroutine(running);
            }
            // The stopped coroutine never reaches its Remove or its end action; only the newest
            // fade of a renderer finishes.
            fades[spriteRenderer] = runner.StartCoroutine(Fading(spriteRenderer, speed, alpha, delay, endAction));
        }

        // Alpha goes toward the target by speed a second, after the delay.
        private static IEnumerator Fading(SpriteRenderer spriteRenderer, float speed, float target, float delay, Action endAction)
        {
            if (delay > 0f)
            {
                yield return new WaitForSeconds(delay);
            }

            float alpha = GetAlphaFromPropertyBlock(spriteRenderer);
            // Example: alpha 1, target 0, speed 2 and 0.016 s frames step down by 0.032 a frame,
            // reaching 0 after 32 frames.
            while (!Mathf.Approximately(alpha, target))
            {
                yield return null;
                if (spriteRenderer == null)
                {
                    // A destroyed renderer ends the fade without running the end action.
                    yield break;
                }

                alpha = Mathf.MoveTowards(alpha, target, speed * Time.deltaTime);
                SetAlphaToPropertyBlock(spriteRenderer, alpha);
            }

            SetAlphaToPropertyBlock(spriteRenderer, target);
            fades.Remove(spriteRenderer);

            if (endAction != null)
            {
                endAction();
            }
        }

        private class Runner : MonoBehaviour
        {
        }
    }
}
