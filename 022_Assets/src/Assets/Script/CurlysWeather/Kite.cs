/*
 * Keeps a kite body aloft on a spring tied to the character's rigidbody. Every frame it pushes the
 * kite with a force of fixed direction scaled by power, and a LineRenderer draws the string
 * between the two ends. Wind level changes retune gravity and the spring; Awake applies the
 * current level first, then the handler receives updates from WeatherCenter. A one-shot coroutine
 * drops power to zero for one second after a random pause, and Destroy swaps the drawn string for
 * the rope child before removing the kite's parent.
 */
using UnityEngine;

namespace CurlysWeather
{
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(SpringJoint2D))]
    [RequireComponent(typeof(LineRenderer))]
    public class Kite : MonoBehaviour, IDestroyable
    {
        [SerializeField]
        [Tooltip("now input is 2.")]
        private int power;

        private int originPower;

        /// <summary>
        /// Update multiplies this by power, 100 and deltaTime, so with power 2 the force is (1000,
        /// 200) times the frame time.
        /// </summary>
        private Vector2 forceDirection = new Vector2(5f, 1f);

        private Rigidbody2D body;
        private SpringJoint2D spring;

        private LineRenderer kiteString;
        private Transform rope;
        private System.Collections.IEnumerator coroutine;
        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            spring = GetComponent<SpringJoint2D>();
            // The spring's other end is the first Rigidbody2D under the scene's Character, so a
            // Character must exist when this Awake runs.
            spring.connectedBody = FindObjectOfType<Character>().GetComponentInChildren<Rigidbody2D>();
            this.originPower = this.power;

            this.kiteString = GetComponent<LineRenderer>();
            this.kiteString.startWidth = 0.02f;
            this.kiteString.endWidth = 0.02f;
            this.rope = this.transform.GetChild(0);

            this.SwitchKiteSetting(true);

            // Applies the current level before subscribing so the kite is tuned from its first
            // frame; the -1 previous level is ignored by the handler.
            this.OnWindLevelChanged(-1, WeatherCenter.GetWeather().WindLevel);
            WeatherCenter.OnWindLevelChanged += OnWindLevelChanged;

            this.coroutine = ImpulseForceToKite();
            StartCoroutine(coroutine);
        }

        private void OnDestroy()
        {
            WeatherCenter.OnWindLevelChanged -= OnWindLevelChanged;
            StopCoroutine(coroutine);
        }

        private void Update()
        {
            if (this.body != null)
                this.body.AddForce(this.forceDirection * this.power * 100 * Time.deltaTime);

            if (this.kiteString != null && this.kiteString.enabled)
            {
                this.kiteString.SetPosition(0, this.spring.connectedBody.transform.position);
                this.kiteString.SetPosition(1, this.transform.position);
            }
        }

        private void OnWindLevelChanged(int prev, int level)
        {
            if (level == (int)Element.WindLevel.One.Value)
            {
                body.gravityScale = 0f;
                spring.distance = 0.005f;
                spring.frequency = 1f;
            }
            else
            {
                int calcLevel = level - 400;
                body.gravityScale = calcLevel * -0.2f;
                // Any level but One is offset by 400: level 402 gives calcLevel 2, gravityScale
                // -0.4, spring distance 4 and frequency 2.
                spring.distance = (float)calcLevel * 2f;
                spring.frequency = calcLevel;
            }
        }

        public void Destroy(float waitTime)
        {
            SwitchKiteSetting(false);
            Destroy(this.transform.parent.gameObject, waitTime);
        }

        private void SwitchKiteSetting(bool isOn)
        {
            spring.enabled = isOn;
            kiteString.enabled = isOn;
            // The rope child is visible only while the spring and drawn string are off.
            this.rope.gameObject.SetActive(!isOn);
        }

        private System.Collections.IEnumerator ImpulseForceToKite()
        {
            yield return null;
            this.power = this.originPower;
            // The int overload excludes the maximum, so the pause lasts 3 to 9 whole seconds.
            int randomTimer = UnityEngine.Random.Range(3, 10);
            yield return new WaitForSeconds(randomTimer);
            this.power = 0;
            yield return new WaitForSeconds(1f);
            this.power = this.originPower;
        }
    }
}
