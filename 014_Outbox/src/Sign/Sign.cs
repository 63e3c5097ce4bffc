/*
 * Builds a sign from child objects on first use: a board quad, an image quad, and two TextMeshes
 * for the outline and the text, each placed a little further along -z. The settings methods only
 * store values and set isDirty. Update then lays the sign out once, sizing the board to the
 * measured text. Each frame it also turns the sign to match the main camera and shows the image
 * only while its material has a texture. Nothing is built until GfxData.Instance exists.
 */
using UnityEngine;

namespace Effects.Sign
{
	/// <summary>
	/// A sign: a board carrying a text with its outline, in GfxData's fonts and text shader, and an image on its own
	/// material (shown once it has a texture). The board fits the text and its padding in whole pieces, never smaller
	/// than the minimum space; the anchor point (in board sizes from the board's centre) is where the sign stands.
	/// Requires GfxData instance running in level to get references.
	/// </summary>
	public class Sign : MonoBehaviour
	{
		#region EDITOR VARIABLES
		[SerializeField, Tooltip("The text on the sign.")]
		private string text = "";

		[SerializeField, Tooltip("The point of the board, in board sizes from its centre, placed at the sign's position.")]
		private Vector2 anchorPoint = Vector2.zero;

		[SerializeField, Tooltip("The smallest size of the board.")]
		private Vector2 spaceMin = new Vector2(0.40f, 0f);

		[SerializeField, Tooltip("Space between the text and the board's edges.")]
		private float padding = 0.1f;

		[SerializeField, Tooltip("The size of one board piece, the board is always made of whole pieces.")]
		private float pieceSize = 0.15f;

		[SerializeField, Tooltip("Font size of the text.")]
		private int fontSize = 90;

		[SerializeField, Tooltip("Character size of the text.")]
		private float characterSize = 0.015f;

		[SerializeField, Tooltip("Color of the text.")]
		private Color textColor = Color.white;

		[SerializeField, Tooltip("Color of the text outline.")]
		private Color outlineColor = new Color32(26, 88, 151, 255);

		[SerializeField, Tooltip("An image shown on the board.")]
		private Texture2D image = null;

		[SerializeField, Tooltip("Is the sign turned to face the main camera.")]
		private bool isLookingAtCamera = true;
		#endregion //EDITOR VARIABLES


		#region INTERFACE
		public Material SignImageMaterial
		{
			get
			{
				// Builds the children first, so the material exists before the first Update; it is
				// still null while no GfxData instance exists.
				SignInitialize();
				return imageMaterial;
			}
		}

		public bool IsLookingAtCamera
		{
			set { isLookingAtCamera = value; }
		}

		public void SettingsUpdate(Vector2 anchorPoint, Vector2 spaceMin, float padding, float pieceSize, int fontSize, float characterSize)
		{
			this.anchorPoint = anchorPoint;
			this.spaceMin = spaceMin;
			this.padding = padding;
			this.pieceSize = pieceSize;
			this.fontSize = fontSize;
			this.characterSize = characterSize;
			// Only marks the layout stale; the new values take effect in the next Update.
			isDirty = true;
		}

		public void SettingsUpdateColors(Color text, Color outline)
		{
			textColor = text;
			outlineColor = outline;
			isDirty = true;
		}

		public void SettingsUpdateText(string text)
		{
			this.text = text ?? "";
			isDirty = true;
		}
		#endregion //INTERFACE


		private void Update()
		{
			SignInitialize();
			if (!gfxData)
				return;

			if (isDirty)
				SignLayout();

			if (isLookingAtCamera && Camera.main)
			{
				Transform cameraTransform = Camera.main.transform;
				// Looks at a point along the camera's forward direction, so the sign faces the
				// same way as the camera rather than towards its position, staying upright with
				// the camera's up.
				transform.LookAt(transform.position + cameraTransform.rotation * Vector3.forward, cameraTransform.rotation * Vector3.up);
			}

			// The texture is passed through Unity's object-to-bool conversion, so the image quad
			// is active only while the material has a live texture.
			imageObject.SetActive(imageMaterial.mainTexture);
		}

		private void SignInitialize()
		{
			// An existing board means the children are already built, so they are created only
			// once.
			if (boardObject)
				return;

			if (!gfxData)
				gfxData = GfxData.Instance;
			if (!gfxData)
				return;

			boardObject = QuadCreate("__board", 0f, new Material(gfxData.ShaderParticleAlpha));
			imageMaterial = new Material(gfxData.ShaderParticleAlpha);
			imageMaterial.SetTexture("_MainTex", image);
			imageObject = QuadCreate("__image", -.01f, imageMaterial);
			outlineComponent = TextMeshCreate("__textOutline", -.02f, 1);
			textComponent = TextMeshCreate("__text", -.03f, 0);
			// Forces the first layout, since creation leaves every child at its default placement
			// and size.
			isDirty = true;
		}

		private void SignLayout()
		{
			isDirty = false;

			textComponent.text = outlineComponent.text = text;
			textComponent.fontSize = outlineComponent.fontSize = fontSize;
			textComponent.characterSize = outlineComponent.characterSize = characterSize;
			textComponent.color = textColor;
			outlineComponent.color = outlineColor;
			textComponent.GetComponent<Renderer>().material.SetColor("_Color", textColor);
			outlineComponent.GetComponent<Renderer>().material.SetColor("_Color", outlineColor);

			//Measure the text facing forward, in the sign's own units.
			Quaternion facing = transform.rotation;
			// Renderer bounds are world-axis-aligned, so the sign is turned to identity for the
			// measurement and then restored; dividing by lossyScale gives the size in the sign's
			// local units.
			transform.rotation = Quaternion.identity;
			Vector3 textSize = outlineComponent.GetComponent<Renderer>().bounds.size;
			transform.rotation = facing;
			Vector3 scale = transform.lossyScale;

			// Each side is the text plus padding, rounded up to whole pieces and at least
			// spaceMin. For a text width of 0.52, padding 0.1 and pieceSize 0.15: 0.72 / 0.15 =
			// 4.8, which rounds up to 5 pieces, or 0.75, larger than spaceMin.x 0.40. A text
			// height of 0.1 gives 0.3, two pieces.
			Vector2 boardSize = new Vector2(
				Mathf.Max(spaceMin.x, PiecesFit(textSize.x / scale.x)),
				Mathf.Max(spaceMin.y, PiecesFit(textSize.y / scale.y)));
			// Shifts every child so that the anchor point of the board sits at the sign's origin:
			// anchor (0, -0.5) on a 0.75 × 0.30 board gives offset (0, 0.15), putting the bottom
			// edge centre at the origin.
			Vector2 offset = -Vector2.Scale(anchorPoint, boardSize);

			boardObject.transform.localPosition = new Vector3(offset.x, offset.y, 0f);
			boardObject.transform.localScale = new Vector3(boardSize.x, boardSize.y, 1f);
			imageObject.transform.localPosition = new Vector3(offset.x, offset.y, -.01f);
			imageObject.transform.localScale = new Vector3(boardSize.x, boardSize.y, 1f);
			outlineComponent.transform.localPosition = new Vector3(offset.x, offset.y, -.02f);
			textComponent.transform.localPosition = new Vector3(offset.x, offset.y, -.03f);
		}

		private float PiecesFit(float length)
		{
			float size = length + padding * 2f;
			// A pieceSize of zero or less turns off the rounding and keeps the padded length.
			return pieceSize > 0f ? Mathf.Ceil(size / pieceSize) * pieceSize : size;
		}


		#region DefaultSettings
		private TextMesh TextMeshCreate(string objectName, float depth, int fontElement)
		{
			GameObject textObject = ChildCreate(objectName, depth);
			TextMesh textMesh = textObject.AddComponent<TextMesh>();
			textMesh.anchor = TextAnchor.MiddleCenter;
			textMesh.alignment = TextAlignment.Center;
			// The outline is created with fontElement 1 and the text with 0, both indexes into
			// GfxData.Fonts.
			textMesh.font = gfxData.Fonts[fontElement];

			Renderer renderer = textObject.GetComponent<Renderer>();
			SignRenderer(renderer);
			//Font and shader must not be sharedinstance.
			renderer.material = gfxData.Fonts[fontElement].material;
			renderer.material.shader = gfxData.Shaders[7];
			return textMesh;
		}

		private GameObject QuadCreate(string objectName, float depth, Material material)
		{
			GameObject quadObject = ChildCreate(objectName, depth);
			MeshRenderer renderer = quadObject.AddComponent<MeshRenderer>();
			SignRenderer(renderer);
			renderer.material = material;

			// Each quad gets its own mesh, a centred 1×1 quad that the layout scales to the board
			// size.
			Mesh mesh = new Mesh
			{
				name = "__quad",
				vertices = new[] { new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, -0.5f, 0) },
				triangles = new[] { 0, 1, 2, 0, 2, 3 },
				uv = new[] { Vector2.up, Vector2.one, Vector2.right, Vector2.zero },
			};
			mesh.RecalculateNormals();
			quadObject.AddComponent<MeshFilter>().sharedMesh = mesh;
			return quadObject;
		}

		private GameObject ChildCreate(string objectName, float depth)
		{
			GameObject child = new GameObject(objectName);
			child.transform.parent = transform;
			// The depth sets the child's place in the -z stack; SignLayout sets the same depths
			// again when it moves the children.
			child.transform.localPosition = new Vector3(0, 0, depth);
			child.transform.localRotation = Quaternion.identity;
			return child;
		}

		private void SignRenderer(Renderer renderer)
		{
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			renderer.receiveShadows = false;
			renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		}
		#endregion


		private GfxData gfxData;
		private GameObject boardObject;
		private GameObject imageObject;
		private Material imageMaterial;
		private TextMesh textComponent,
			outlineComponent;
		private bool isDirty;
	}
}
