/*
 * Builds a pool of bubble objects under the main camera, each with a cloud child that carries
 * particle positions and scales sampled from a noise texture, and advances two wrapped clocks
 * every frame to animate them. Update calls BubblesUpdate, which first calls BubblesInit.
 * BubblesInit does nothing until GfxData.Instance exists and the bubbles array is null or empty,
 * so it runs on the first frame where both hold. Particle data is counted in one pass over the
 * texture pixels, filled in a second, then copied into each BubblesCloud, which is handed this
 * keeper through CloudInject. The shader clock is published as the global float "_timeOffset".
 */
using UnityEngine;

namespace Effects
{
    public class BubblesKeeper : MonoBehaviour
    {
        /// <summary>
        /// Filled by BubblesInit with poolSize new objects; a non-empty array assigned through the
        /// Bubbles setter before then stops generation, because init only runs while this is null
        /// or empty.
        /// </summary>
        [SerializeField, Tooltip("The object references to generated particle emiters (GameObjects).")]
        private GameObject[] bubbles;

        /// <summary>
        /// Number of bubble objects created; BubblesScreenCheck also loops to poolSize, so it
        /// expects bubbles to hold at least this many entries.
        /// </summary>
        [SerializeField, Tooltip("The set poolsize.")]
        private int poolSize = 2;
		
        [SerializeField, Tooltip("The speed of wich particles move up and down."), Range(0f, 0.05f)]
        private float animationSpeed = 0.015f;
        [SerializeField, Tooltip("How close to the ellipse that particles should be iterated."), Range(0f, 0.4f)]
        private float ellipsePadding = 0.11f;
        [SerializeField, Tooltip("Padding (distance) between particles drawn from texture mapping."), Range(0f, 1f)]
        private float particlePadding = 0.1f;

        [SerializeField, Tooltip("Minimum scale of particles in range."), Range(0f, 1f)]
        private float particleScaleMin = 0f;
        [SerializeField, Tooltip("A deadspace to avoid floatprecision issues."), Range(0f, 0.01f)]
        private float boundPrecision = 0.003f;

        [SerializeField, Tooltip("The speed particles move up and down."), Range(0.001f, 5f)]
        private float boundAnimationSpeed = 1.2f;
        [SerializeField, Tooltip("General scale of particles."), Range(0f, 1f)]
        private float particleScale = 1f * 0.811f;
        /// <summary>
        /// Compared against a pixel's red value scaled to 0..1, for example 0.141: red 36 gives
        /// 36/255 ≈ 0.1412 and is kept, red 35 gives ≈ 0.137 and is dropped; red 0 is always
        /// dropped, even with a cutoff of 0.
        /// </summary>
        [SerializeField, Tooltip("The point where particles are set to zero if below value."), Range(0f, 1f)]
        private float particleCutoff = 0.141f;

        [SerializeField, Tooltip("Minimum scale of particles in range."), Range(0f, 1f)]
        private float cloudScaleMin = 0.35f;
        [SerializeField, Tooltip("Simple starttimer for particles, so they don't sync up in animation."), Range(0f, 1f)]
        private float cloudWiggleOffset = 1f;
        [SerializeField, Tooltip("The wiggling speed."), Range(0f, 1f)]
        private float cloudWiggleSpeed = 0.084f;
        [SerializeField, Tooltip("The maximum distance aparticel can wiggle."), Range(0f, 0.1f)]
        private float cloudWiggleLength = 0.0233f;
        [SerializeField, Tooltip("How far a particle can wiggle up and down. Like wavelength."), Range(0f, 0.2f)]
        private float cloudSqueeze = 0.1127f;

        [SerializeField, Tooltip("Distance between collider sides and space where particles are rendered."), Range(0f, 1f)]
        private float colliderPadding = 0.6f;

        public GameObject[] Bubbles
        {
            get { return bubbles; }
            set { bubbles = value; }
        }

        public int PoolSize
        {
            get { return poolSize; }
        }

        public float BoundAnimationSpeed
        {
            get { return boundAnimationSpeed; }
        }

        public int ParticleCount
        {
            get { return particleCount; }
        }

        public float EllipsePadding
        {
            get { return ellipsePadding; }
        }

        public float ParticleScaleMin
        {
            get { return particleScaleMin; }
        }

        public float ParticleScale
        {
            get { return particleScale; }
        }

        public float ParticleCutoff
        {
            get { return particleCutoff; }
        }

        public float ParticlePadding
        {
            get { return particlePadding; }
        }

        public float BoundPrecision
        {
            get { return boundPrecision; }
        }

        public float ClockCloud
        {
            get { return clockCloud; }
        }

        public float CloudWiggleOffset
        {
            get { return cloudWiggleOffset; }
        }

        public float CloudWiggleLength
        {
            get { return cloudWiggleLength; }
        }

        public float CloudSqueeze
        {
            get { return cloudSqueeze; }
        }

        public float CloudScaleMin
        {
            get { return cloudScaleMin; }
        }

        public float ColliderPadding
        {
            get { return colliderPadding; }
        }


        /// <summary>
        /// Reused as a running counter during init; afterwards it equals the number of kept pixels
        /// and the length of both particle buffers.
        /// </summary>
        private int particleCount;

        /// <summary>
        /// Both clocks stay in [0,1); clockCloud advances with scaled time and halts when
        /// Time.timeScale is 0, while clockShader uses unscaled time and keeps moving.
        /// </summary>
        private float clockCloud;
        private float clockShader;
        /// <summary>
        /// Starts at 0, so the first BubblesScreenCheck call always applies a size.
        /// </summary>
        private int screenHeightLast;

        /// <summary>
        /// Template particle data shared by every cloud at creation; each cloud receives its own
        /// copy.
        /// </summary>
        private Vector3[] pPosBuffer;
        private float[] pScaleBuffer;
        private Color32[] noiseBuffer;


        void Update()
        {
            BubblesUpdate();
        }


        private void BubblesUpdate()
        {
            // Called every frame, but its guards make it generate objects only once.
            BubblesInit();

            //Wiggling
            clockCloud += Time.deltaTime * cloudWiggleSpeed;
            // Wraps the clock, e.g. 0.99 + 0.02 = 1.01 becomes 0.01.
            clockCloud = Mathf.Repeat(clockCloud, 1f);

            //Vertical offset for shaders.
            clockShader += Time.unscaledDeltaTime * animationSpeed;
            clockShader = Mathf.Repeat(clockShader, 1f);
            Shader.SetGlobalFloat("_timeOffset", clockShader);
        }


        private void BubblesInit()
        {
            // GfxData sets Instance in its own Start, so until then init is retried on later
            // frames.
            if (GfxData.Instance)
            {
                if (bubbles == null || bubbles.Length == 0)
                {
                    GfxData gfxData = GfxData.Instance;

                    bubbles = new GameObject[poolSize];
                    particleCount = 0;

                    // Texture index 3 is the sampling source; GetPixels32 needs the texture to be
                    // readable and returns pixels row by row.
                    Texture2D noiseTex = gfxData.Textures[3];
                    noiseBuffer = noiseTex.GetPixels32();

                    int noiseBufferCounts = noiseBuffer.Length;
                    int noiseTexWidth = noiseTex.width;

                    //Particle positions and their scales, mapped from noise texture
					for (int i = 0; i < noiseBufferCounts; i++)
					{
						//Check RED color, 0 or sum (because they're all the same), is above cutoff value
						if (noiseBuffer[i].r > 0 && noiseBuffer[i].r / 255f >= particleCutoff)
						    particleCount++;
					}

                    // The first pass only counted, so the arrays are sized exactly; the count is
                    // then reset and reused as the write index.
                    pPosBuffer = new Vector3[particleCount];
                    pScaleBuffer = new float[particleCount];
                    particleCount = 0;

                    int halfTexWidth = noiseTex.width / 2;
                    for (int i = 0; i < noiseBufferCounts; i++)
                    {
						//Check RED color, 0 or above, is above cutoff value
                        if (noiseBuffer[i].r > 0 && noiseBuffer[i].r / 255f >= particleCutoff)
                        {
                           // Pixel index becomes a grid position centred by half the width, e.g.
                           // on a 64-wide texture index 130 is column 2, row 2, giving (-30, -30);
                           // both axes subtract half the width and z stays 0.
                           pPosBuffer[particleCount].x = i % noiseTexWidth - halfTexWidth;
                           pPosBuffer[particleCount].y = i / noiseTexWidth - halfTexWidth;
                           // Scale is the normalized red value, so it lies between particleCutoff
                           // and 1.
                           pScaleBuffer[particleCount] = noiseBuffer[i].r / 255f; //Red value is representative for all.
                           particleCount++;
                        }
                    }

                    //Object generation and component parsing
                    Camera mainCam = Camera.main;
                    // Created once and shared by all clouds; it is null when BubblesMaterial
                    // reports missing assets.
                    Material sharedNoiseMaterial = BubblesMaterial();
                    for (int i = 0; i < poolSize; i++)
                    {
                        // Parented to the camera and placed 10 units ahead on its local z, then
                        // left inactive.
                        bubbles[i] = new GameObject("__bubble");
                        bubbles[i].transform.parent = mainCam.transform; //Parenting so we seperate it from layout.
                        bubbles[i].transform.localPosition = new Vector3(0f, 0f, 10f);
                        bubbles[i].SetActive(false);

                        //Textmesh for measuring cluster. We don't use spacing or string measument on the final string values.
                        TextMesh tm = bubbles[i].AddComponent<TextMesh>();
                        tm.text = "";
                        tm.color = new Color32(0, 153, 184, 255);
                        tm.anchor = TextAnchor.MiddleCenter;
                        tm.alignment = TextAlignment.Center;
                        tm.offsetZ = -0.001f;
                        tm.characterSize = 0.055f; //Should be scaled to resolution
                        tm.fontSize = 50;
                        tm.font = gfxData.Fonts[0];
                        tm.lineSpacing = 1f;

                        Renderer rend = bubbles[i].GetComponent<Renderer>();
                        // Reading rend.material on the next line gives this renderer its own
                        // material instance, so the shader swap leaves the font's material
                        // unchanged.
                        rend.material = gfxData.Fonts[0].material; //Very import to apply or else, screenspace won't be detected
                        rend.material.shader = gfxData.Shaders[7];
                        BubblesRenderer(bubbles[i].GetComponent<MeshRenderer>());

                        GameObject cloud = new GameObject("__cloud");
                        cloud.transform.parent = bubbles[i].transform;
                        cloud.transform.localPosition = Vector3.zero;

                        BubblesCloud bc = cloud.AddComponent<BubblesCloud>();
                        // Each cloud gets separate arrays, so changes made to one cloud's data do
                        // not reach the others.
                        bc.ParticlesPos = new Vector3[particleCount];
                        bc.ParticlesScale = new float[particleCount];
                        for (int j = 0; j < particleCount; j++)
                        {
                            bc.ParticlesPos[j] = pPosBuffer[j];
                            bc.ParticlesScale[j] = pScaleBuffer[j];
                        }
                        // Called after the arrays are filled, so the cloud has its particle data
                        // when it receives the keeper.
                        bc.CloudInject(this);

                        MeshRenderer mr = cloud.AddComponent<MeshRenderer>();
                        mr.material = sharedNoiseMaterial;
                        BubblesRenderer(mr);
                    }
                }
            }
        }


        /// <summary>
        /// Returns null and logs an error when shader 6 or textures 0 or 1 are missing; texture 2
        /// is assigned as _AlphaTex without a check.
        /// </summary>
        private Material BubblesMaterial()
        {
            GfxData gfxData = GfxData.Instance;

            if (gfxData.Shaders[6] == null || //Offline particle shader
                gfxData.Textures[0] == null || gfxData.Textures[1] == null) //Particle textures img and noise
            {
                Debug.LogError("Cloud-assets not found, check GfxData.\n");
                return null;
            }

            Material material = new Material(gfxData.Shaders[6]);
            material.SetTexture("_MainTex", gfxData.Textures[0]);
            material.SetTexture("_NoiseTex", gfxData.Textures[1]);
            material.SetTexture("_AlphaTex", gfxData.Textures[2]);
            material.name = "__cloud";

            return material;
        }


        /// <summary>
        /// Rescales every pooled TextMesh only when the screen height has changed, with character
        /// size equal to 0.001 times the height, e.g. 1080 pixels gives 1.08.
        /// </summary>
        private void BubblesScreenCheck()
        {
            const float scaleFactor = 0.001f;

            int screenHeight = Screen.height;
            if (screenHeightLast != screenHeight)
            {
                screenHeightLast = screenHeight;
                for (int i = 0; i < poolSize; i++)
                {
                    TextMesh tm = bubbles[i].GetComponent<TextMesh>();
                    tm.characterSize = scaleFactor * screenHeight;
                }
            }
        }


        /// <summary>
        /// Applied to both the text renderer and the cloud renderer, turning off shadow casting,
        /// shadow receiving, reflection probes and light probes.
        /// </summary>
        private void BubblesRenderer(Renderer rend)
        {
            rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            rend.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            rend.receiveShadows = false;
            rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        }
    }
}
