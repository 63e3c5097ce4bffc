/*
 * Drives one cloud sprite that bobs up and down around its start height and drifts right with the
 * current wind, wrapping from past x 12 back to -12. Awake records the start position and calls
 * Initialize. Initialize disables the component so Update stops, resets the bob, moves the cloud
 * to a slightly randomised centre and fades it in. Play enables movement, Stop reinitializes, and
 * FadeOutAndDelete fades the sprite out and then destroys the object. While enabled, the cloud
 * follows WeatherCenter wind changes.
 */
using UnityEngine;
using CurlysWeather.Element;
namespace CurlysWeather {
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Rigidbody2D))]
    public class Cloud : MonoBehaviour {

        [SerializeField]    float       xMovementSpeed = .01f;
        [SerializeField]    float       yMovementSpeed = .1f;
        [SerializeField]    float       yMoveInterval = .1f;
        [SerializeField]    [Range(0.0f, 1.0f)] float       fadeInDestination = 1.0f;
        [SerializeField]    [Range(0.0f, 1.0f)] float       fadeSpeed;


                            float       initialX;
                            float       startX;
                            float       centerX;
                            float       endX;
                            float       startY;
                            float       endY;
                            float       actualSpeedY;
                            float       startYInUpdate;
                            float       endYInUpdate;
                            float       currentLerpTime;
                            float       windForce;

        SpriteRenderer                  spriteRenderer;
        Rigidbody2D                     rigidbody2D;
        public float                    InitialX { get { return initialX; } }

        void Awake() {
            float transformLimit = 12.0f;
            startX = -transformLimit;
            endX = transformLimit;

            initialX = transform.localPosition.x;
            // A random offset of up to one unit either side keeps clouds placed at the same x from
            // lining up.
            centerX = initialX + UnityEngine.Random.Range(-1.0f, 1.0f);
            startY = transform.localPosition.y + yMoveInterval;
            endY = transform.localPosition.y - yMoveInterval;
            spriteRenderer = GetComponent<SpriteRenderer>();
            rigidbody2D = GetComponent<Rigidbody2D>();

            Initialize();
        }

        void Initialize() {
            enabled = false;

            startYInUpdate      = startY;
            endYInUpdate        = endY;
            currentLerpTime     = 0.0f;

            windForce           = 0.0f;

            spriteRenderer.color = Color.white;

            // Each reset picks a bob speed between half and all of yMovementSpeed, so clouds bob
            // out of step.
            actualSpeedY        = UnityEngine.Random.Range(yMovementSpeed * 0.5f, yMovementSpeed);

            MoveHelper.ChangeXLocalPosition (rigidbody2D, centerX);
            MoveHelper.ChangeYLocalPosition (rigidbody2D, startY);

            SpriteFader.SetAlphaToPropertyBlock (spriteRenderer, 0);
            SpriteFader.FadeIn (spriteRenderer, fadeSpeed, fadeInDestination, 0, null);
        }

        public void Play() {
            enabled = true;
        }

        public void Stop() {
            Initialize();
        }

        void OnEnable() {
            int windLevel = WeatherCenter.GetWeather().WindLevel;
            OnWindLevelChanged(windLevel, windLevel);
            WeatherCenter.OnWindLevelChanged += OnWindLevelChanged;
        }

        void OnDisable() {
            WeatherCenter.OnWindLevelChanged -= OnWindLevelChanged;
        }

        void OnWindLevelChanged(int prevValue, int value) {
            // The force is fixed once, using the deltaTime of the frame the event arrives in, and
            // reused every frame. For example, value Min+2, speed 0.01 and deltaTime 0.02 give
            // 0.0004 units per frame; at Min the force is zero and the cloud does not drift.
            windForce = value - WindLevel.Min.Value;
            windForce *= xMovementSpeed * Time.deltaTime;

            if (prevValue == value) {
                return;
            }

            // Dropping back to minimum wind snaps an active cloud to its centre and fades it in
            // again.
            if (value == WindLevel.Min.Value) {
                if (enabled) {
                    MoveHelper.ChangeXLocalPosition(rigidbody2D, centerX);
                    SpriteFader.SetAlphaToPropertyBlock(spriteRenderer, 0);
                    SpriteFader.FadeIn(spriteRenderer, fadeSpeed, fadeInDestination, 0, null);
                }
            }
        }

        void Update() {
            float yPos = Mathf.Lerp(startYInUpdate, endYInUpdate, currentLerpTime);
            currentLerpTime += Time.deltaTime * actualSpeedY;
            // Mathf.Lerp clamps t to 1, so once currentLerpTime reaches 1, yPos equals the end
            // exactly; the ends then swap and the bob reverses. At actualSpeedY 0.1, each leg
            // takes about 10 seconds.
            if (Mathf.Abs(yPos - endYInUpdate) <= float.Epsilon) {
                Swap(ref startYInUpdate, ref endYInUpdate);
                currentLerpTime = 0;
            }
            MoveHelper.ChangeYLocalPosition(rigidbody2D, yPos);

            if (windForce <= 0) {
                return;
            }

            float xPos = transform.localPosition.x + windForce;
            if (xPos > endX) {
                xPos = startX;
            }

            MoveHelper.ChangeXLocalPosition(rigidbody2D, xPos);
        }

        void Swap(ref float a, ref float b) {
            float instanceA = a;
            a = b;
            b = instanceA;
        }

        public void FadeOutAndDelete () {
            enabled = false;

            SpriteFader.FadeOut (spriteRenderer, fadeSpeed, 0, 0, () => {
                Destroy (gameObject);
            });
        }
    }
}
