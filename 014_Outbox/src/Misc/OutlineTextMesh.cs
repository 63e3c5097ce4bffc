/*
 * Draws an outline behind a TextMesh by building a child TextMesh that mirrors the one on this
 * object, pushed slightly back in depth and drawn with a second font, its own material and shadow
 * casting. Start and Update poll for the GfxData singleton through ResourceGfxData. Once GfxData
 * appears, OutlineInitialize creates the child and assigns fonts and the text shader from
 * GfxData's arrays. After that, Update copies text, size and depth offset every frame, pushes each
 * TextMesh color into its material's _Color, and about ten times a second copies layout fields and
 * shows the child.
 */
using UnityEngine;

namespace Effects
{
    /// <summary>
    /// Simly outlinehandler for textmesh. Put on an emty with TextMesh component, which will interact as initial values.
    /// Requires GfxData instance running in level to get references.
    /// 
    /// Is very hungry, needs splitting, and out-out edgecaseing need compressing.
    /// </summary>
    public class OutlineTextMesh : MonoBehaviour
    {
        /// <summary>
        /// Added to the origin's offsetZ to get the outline's offsetZ, so the outline sits this far
        /// behind the text.
        /// </summary>
        [SerializeField, Tooltip("Worldspace distance between text and outline.")]
        [Range(0, .02f)]
        private float fontZOffset = .01f;

        private GfxData gfxData;
        /// <summary>
        /// Seconds of frame time allowed for polling GfxData.Instance; once it reaches zero, either
        /// by running out or by success, ResourceGfxData stops polling.
        /// </summary>
        private float timerGfxData = 10f;

        private GameObject outlineObject;
        private TextMesh originTextMesh;
        private TextMesh outlineTextMesh;
        private Material originMaterial;
        private Material outlineMaterial;

        /// <summary>
        /// Grows by ten times deltaTime, so it passes 1 roughly every tenth of a second.
        /// </summary>
        private float timerNonVitalUpdates;
        /// <summary>
        /// Set only once the origin TextMesh has been found; Update syncs nothing until this and
        /// gfxData both hold.
        /// </summary>
        private bool isViable;
        private bool isOriginShaderGood;
        private bool isOutlineShaderGood;


        /// <summary>
        /// Looks up the TextMesh lazily, so the property works even before Start or
        /// OutlineInitialize have run.
        /// </summary>
        public string TextMeshText
        {
            get
            {
                if (!originTextMesh)
                    originTextMesh = gameObject.GetComponent<TextMesh>();
                return originTextMesh.text;
            }
            set
            {
                if (!originTextMesh)
                    originTextMesh = gameObject.GetComponent<TextMesh>();
                originTextMesh.text = value;
            }
        }


        #region INTERFACE
        public void TextMeshColorSet(Color colorText, Color colorTextOutline)
        {
            // Runs initialization here so colors can be set before Start has finished the setup.
            if (!isOriginShaderGood || !isOutlineShaderGood)
                OutlineInitialize();

            // Checked again because OutlineInitialize returns early, without setting the flags,
            // when GfxData isn't loaded yet.
            if (!isOriginShaderGood || !isOutlineShaderGood)
                Debug.LogError("Something went wrong, check log.\n");
            else
            {
                originTextMesh.color = colorText;
                outlineTextMesh.color = colorTextOutline;
            }
        }
        #endregion //INTERFACE


        /// <summary>
        /// Each stage checks its own flag or reference, so repeated calls from Start, Update or
        /// TextMeshColorSet only redo the parts that are still missing.
        /// </summary>
        private void OutlineInitialize()
        {
            if (!isViable)
            {
                isViable = true;
                originTextMesh = gameObject.GetComponent<TextMesh>();
                if (!originTextMesh)
                {
                    isViable = false;
                    Debug.LogErrorFormat("Missing origin TextMesh component, did you add one to \"{0}\"?\n", name);
                }
            }

            if (isViable)
            {
                if (!outlineObject)
                {
                    outlineObject = new GameObject("__outline");
                    outlineObject.transform.parent = transform;
                    outlineObject.transform.localPosition = Vector3.zero;
                    outlineObject.transform.localScale = Vector3.one;
                    outlineObject.transform.localRotation = Quaternion.identity;

                    outlineTextMesh = outlineObject.AddComponent<TextMesh>();

                    //Same as origin, but outline should cast shadows
                    RendererSafeSettings(gameObject.GetComponent<MeshRenderer>(), false);
                    RendererSafeSettings(outlineObject.GetComponent<MeshRenderer>(), true);

                    // The child stays hidden until Update's throttled block turns it on, so a
                    // half-configured outline isn't drawn.
                    outlineObject.SetActive(false);
                }
            }

            if (!gfxData)
                ResourceGfxData();

            if (!gfxData)
                Debug.LogErrorFormat("GfxData was called before loaded.\nCommand skipped.");
            else
            {
                //Font-initialized must be below, or it sets stuff to default.
                if (!isOriginShaderGood)
                {
                    Renderer ren = gameObject.GetComponent<Renderer>();

                    // Reading ren.material gives this renderer its own copy, so changing its
                    // shader and later its _Color leaves the font's shared material alone.
                    if (ren.material.shader != gfxData.Shaders[7])
                    {
                        //Font and shader must not be sharedinstance.
                        originTextMesh.font = gfxData.Fonts[0];
                        ren.material = gfxData.Fonts[0].material;
                        ren.material.shader = gfxData.Shaders[7];
                        originMaterial = ren.material;

                        // Default text color; callers can replace it through TextMeshColorSet.
                        originTextMesh.color = new Color32(26, 88, 151, 255);
                        isOriginShaderGood = true;
                    }
                }

                // The font comparison keeps the font and material from being assigned again once
                // the outline already uses Fonts[1].
                if (!isOutlineShaderGood && outlineTextMesh.font != gfxData.Fonts[1])
                {
                    outlineTextMesh.font = gfxData.Fonts[1];

                    Renderer ren = outlineObject.GetComponent<Renderer>();
                    ren.material = gfxData.Fonts[1].material;
                    ren.material.shader = gfxData.Shaders[7];
                    outlineMaterial = ren.material;

                    // Starting outline color, which Update then copies into the outline material's
                    // _Color.
                    outlineTextMesh.color = Color.white;

                    isOutlineShaderGood = true;
                }
            }
        }


        private void ResourceGfxData()
        {
            // Subtracts the frame's deltaTime on each call, so at 60 fps the ten seconds allow
            // about 600 attempts before one error is logged.
            if (!gfxData && timerGfxData > 0f)
            {
                timerGfxData -= Time.deltaTime;
                gfxData = GfxData.Instance;
                if (timerGfxData < 0f)
                {
                    timerGfxData = 0f;
                    Debug.LogError("GfxData static not found. Is the \"GfxData\" resource loadad in this scene?\n");
                }
            }

            // Zeroing the timer after success means later calls do nothing once gfxData is set.
            if (gfxData && timerGfxData > 0f)
                timerGfxData = 0f;
        }


        #region COMPRESS

        private void RendererSafeSettings(Renderer rend, bool isCastingShadows)
        {
            // Both text renderers get no reflection probes, no light probes and no received
            // shadows; only the shadow casting differs between them.
            rend.shadowCastingMode = isCastingShadows ? 
                UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;

                rend.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
            rend.receiveShadows = false;
            rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        }

        #endregion //COMPRESS


        void Start()
        {
            ResourceGfxData();

            //Resource path sets up non-componentable stuff the Start() props wouldn't do.
			//But when initalized, it will be really quick once it's done.
            if (gfxData)
                OutlineInitialize();
        }

        void Update()
        {
            //Every object has to be present, or else.
            if (isViable && gfxData)
            {
                //Sync up mirroring objects
                if (originTextMesh.text != outlineTextMesh.text)
                    outlineTextMesh.text = originTextMesh.text;
                // Example: with origin offsetZ 0 and fontZOffset 0.01, the outline gets 0.01, and
                // the check then stays false until either value changes.
                if (originTextMesh.offsetZ != outlineTextMesh.offsetZ - fontZOffset)
                {
                    outlineTextMesh.offsetZ = originTextMesh.offsetZ + fontZOffset;
                }
                if (originTextMesh.characterSize != outlineTextMesh.characterSize)
                    outlineTextMesh.characterSize = originTextMesh.characterSize;
                if (originTextMesh.fontSize != outlineTextMesh.fontSize)
                    outlineTextMesh.fontSize = originTextMesh.fontSize;

                //Update material, likely to wanna add more in the future.
                if (isOriginShaderGood && originMaterial.GetColor("_Color") != originTextMesh.color)
                        originMaterial.SetColor("_Color", originTextMesh.color);
                if (isOutlineShaderGood && outlineMaterial.GetColor("_Color") != outlineTextMesh.color)
                    outlineMaterial.SetColor("_Color", outlineTextMesh.color);

                //Non-vital updates we can just tick along with something else. 
                timerNonVitalUpdates += Time.deltaTime * 10f;
                // Fields that rarely change are compared only on this slower tick, which saves
                // work on the other frames.
                if (timerNonVitalUpdates >= 1f)
                {
                    // Keeps the remainder, so a value of 1.15 goes on from 0.15 and the tick rate
                    // doesn't drift.
                    timerNonVitalUpdates %= 1f;

                    if (originTextMesh.lineSpacing != outlineTextMesh.lineSpacing)
                        outlineTextMesh.lineSpacing = originTextMesh.lineSpacing;
                    if (originTextMesh.anchor != outlineTextMesh.anchor)
                        outlineTextMesh.anchor = originTextMesh.anchor;
                    if (originTextMesh.alignment != outlineTextMesh.alignment)
                        outlineTextMesh.alignment = originTextMesh.alignment;
                    if (originTextMesh.tabSize != outlineTextMesh.tabSize)
                        outlineTextMesh.tabSize = originTextMesh.tabSize;
                    if (originTextMesh.fontStyle != outlineTextMesh.fontStyle)
                        outlineTextMesh.fontStyle = originTextMesh.fontStyle;
                    if (originTextMesh.richText != outlineTextMesh.richText)
                        outlineTextMesh.richText = originTextMesh.richText;

                    //Simply absolutely possible only in editor, but who knows?
                    if (!gfxData.Fonts[0])
                        Debug.LogError("Bada standard font is missing from gfxData");
                    if (!gfxData.Fonts[1])
                        Debug.LogError("Bada bold or outline font is missing from gfxData");
                    if (!gfxData.Shaders[7])
                        Debug.LogError("Textshader is missing from gfxData");

                    // Runs on every slow tick, which also undoes any deactivation of the outline
                    // from elsewhere.
                    outlineObject.SetActive(true); //Just in case, if we got something.
                }
            }
            else
            {
                // Until setup has succeeded, each frame retries the GfxData lookup and the
                // initialization.
                ResourceGfxData();
                if (gfxData)
                    OutlineInitialize();
            }
        }
    }
}
