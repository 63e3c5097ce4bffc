/*
 * Runs a repeating lightning strike as a coroutine while the effect is playing. Each cycle waits a
 * jittered interval, picks a random bolt sprite, and asks the sibling Filter object's FilterEffect
 * to fade in with the Lightning weather id. It then fades the bolt and a dimmer glow sprite in and
 * out, plays audio, and raises a global thunder event. Play and Stop guard on IsPlaying, so
 * repeated calls do nothing.
 */
using UnityEngine;
using System.Collections;
using System;

namespace CurlysWeather
{
    public class ThunderEffect : Effect
    {
        [SerializeField] Transform thunder;
        [SerializeField] Transform thunderLight;
        /// <summary>
        /// Base spacing between strikes in seconds; each cycle varies it by up to 20 percent either
        /// way.
        /// </summary>
        [SerializeField] float thunderTime = 1f;
        [SerializeField] Sprite[] twoThunders;

        FilterEffect filterEffect;

        public override void Play()
        {
            if (IsPlaying) return;

            IsPlaying = true;
            // Stopping by the same name first means only one Lightning loop runs at a time.
            this.StopCoroutine("Lightning");
            this.StartCoroutine("Lightning");
        }

        public override void Stop()
        {
            if (!IsPlaying) return;

            IsPlaying = false;
            this.StopCoroutine("Lightning");
            StopAudio();
        }

        public override string ToString()
        {
            return "ThunderEffect";
        }

        void Start()
        {
            filterEffect = transform.parent.Find("Filter").GetComponent<FilterEffect>();
        }

        IEnumerator Lightning()
        {
            yield return null;
            while (IsPlaying)
            {
                float randInterval = thunderTime * 0.2f;
                // With thunderTime 1 the wait falls between 0.8 and 1.2 seconds.
                yield return new WaitForSeconds(thunderTime + UnityEngine.Random.Range(-randInterval, randInterval));

                // An empty or unset sprite array leaves the bolt's current sprite in place.
                int thunderCount = (twoThunders != null) ? twoThunders.Length : 0;
                if (thunderCount > 0)
                {
                    int randomIndex = UnityEngine.Random.Range(0, thunderCount);
                    thunder.GetComponent<SpriteRenderer>().sprite = twoThunders[randomIndex];
                }

                filterEffect.FilterFadeIn(Element.Weather.Lightning.Value, Element.Weather.Lightning.Value);
                StartCoroutine(LightDiffusion(thunder, 1f, 6f));
                yield return new WaitForSeconds(0.3f);

                // The glow starts 0.3 s after the bolt, peaks at 0.35 alpha and fades at a third
                // of the bolt's speed.
                StartCoroutine(LightDiffusion(thunderLight, 0.35f, 2f));
                PlayAudio();
                yield return new WaitForSeconds(0.5f);

                GlobalGameEvents.Thundered();
            }
        }

        IEnumerator LightDiffusion(Transform rectrans, float maxAlpha, float speed)
        {
            SpriteRenderer Image = rectrans.GetComponent<SpriteRenderer>();
            Image.color = new Color(1f, 1f, 1f, 0);
            Color alpha = new Color(0f, 0f, 0f, 0f);

            yield return null;

            // Alpha rises by speed per second and then falls back; with speed 6 and max 1 each
            // half takes about 1/6 s, and the last step can pass either bound slightly.
            while (alpha.a < maxAlpha)
            {
                alpha.a += Time.deltaTime * speed;
                Image.color = new Color(1f, 1f, 1f, alpha.a);
                yield return null;
            }
            while (alpha.a > 0)
            {
                alpha.a -= Time.deltaTime * speed;
                Image.color = new Color(1f, 1f, 1f, alpha.a);
                yield return null;
            }
        }
    }
}
