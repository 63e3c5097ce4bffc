/*
 * Builds a camera-facing speech or thought bubble at runtime from child objects: a cloud of
 * textured quads laid out from a 64x64 particle map, a slightly larger background cloud behind it,
 * outlined text and an optional image quad. Update waits until a GfxData instance is available,
 * then creates the children and meshes once, and after that each frame reloads the layout when the
 * bubble type changes and schedules vertex work. ParticlesCompute writes quad corners into the
 * vertex arrays at a fixed 60 steps per second, and ParticlesUpdate copies them into the meshes
 * and refreshes colours, image and facing at about 45 per second. BubbleTypeLoad fills the offset
 * and scale arrays that ParticlesCompute reads.
 */
using UnityEngine;

namespace Effects
{
	public class BubbleMessage : MonoBehaviour
	{

		[SerializeField, Tooltip("A tecture representation of placement and scale of particles.")]
		private Texture2D[] particleMaps = null;

		[SerializeField, Tooltip("An image that represent individual particles.")]
		private Texture2D[] particles = null;

		/// <summary>
		/// Fixes array sizes at setup: four vertices and six triangle indices per particle. The
		/// arrays are not resized if this value changes afterwards.
		/// </summary>
		[SerializeField, Range(1, 200), Tooltip("How many particles this emitter should allocate at maximum.")]
		private int particleAllocated = 100;

		/// <summary>
		/// Pixels whose red channel is below this value are skipped. A red value of 0 is skipped
		/// even when the cutoff is 0.
		/// </summary>
		[SerializeField, Range(0, 255), Tooltip("The point on wich a particle is not readed from its particlemap.")]
		private int particleCutoff = 36;

		/// <summary>
		/// Multiplies map pixel offsets, so at 0.5 neighbouring map pixels become quads 0.5 units
		/// apart.
		/// </summary>
		[SerializeField, Range(0, 3), Tooltip("Space between loaded particles.")]
		private float particlesSpacing = 0.5f;

		[SerializeField, Range(0, 10), Tooltip("General particle scale.")]
		private float particlesScaleGeneral = 1f;

		[SerializeField, Tooltip("Is this thoughtbubble containing this image rather than text.")]
		private Texture2D imageApplied = null;

		[SerializeField, Tooltip("A set ID for this emitter setup.")]
		private BubbleType bubbleType = BubbleType.None;

		[SerializeField, Range(0, .4f), Tooltip("Padding surrounding the cloud of particles generated.")]
		private float ellipsePadding = .11f;



		public float EllipsePadding 
		{
			get
			{
				return ellipsePadding;
			}
			set
			{
				ellipsePadding = value;
			}
		}

		/// <summary>
		/// Write-only. The new type is loaded on the next Update, when ParticlesUpdateType sees it
		/// differ from bubbleTypeLast.
		/// </summary>
		internal BubbleType CurrentBubbleType
		{
			set
			{
				bubbleType = value;
			}
		}

		/// <summary>
		/// Thought loads particle map 0 with particle texture 0, Speech loads map 1 with texture 1,
		/// and None loads nothing.
		/// </summary>
		internal enum BubbleType
		{
			None,
			Thought,
			Speech,
		}



		/// <summary>
		/// Colours go both to the TextMesh and to its material, and are stored in the *last fields
		/// so ParticlesUpdate does not reapply them. A non-positive fontSize or characterSize, or
		/// empty text, keeps the current value. textValue must not be null. The text components and
		/// materials exist only after the setup block in Update has run.
		/// </summary>
		public void BubbleUpdateSettings(Color text, Color outline, Color blend, Color blendBackground, int fontSize, float characterSize, string textValue, Texture2D image)
		{
			
			textColorlast = text;
			textMaterial.SetColor("_Color", text);
			textComponent.color = text;

			outlineColorlast = outline;
			outlineMaterial.SetColor("_Color", outline);
			outlineComponent.color = outline;

			if (fontSize > 0)
			{
				textComponent.fontSize = fontSize;
				outlineComponent.fontSize = fontSize;
			}

			if (characterSize > 0)
			{
				textComponent.characterSize = characterSize;
				outlineComponent.characterSize = characterSize;
			}

			if (textValue.Length > 0)
			{
				textComponent.text = textValue;
				outlineComponent.text = textValue;
			}

			particleMaterial.color = blend;
			backgroundMaterial.color = blendBackground;

			// Only a non-null image that differs from the current one replaces it, so passing null
			// keeps the current image. ParticlesUpdate then pushes the new image into the image
			// material.
			if (image && image != imageApplied)
				if(imageApplied != image)
					imageApplied = image;
		}
		private void Update()
		{
			// Until gfxData is found, Resources keeps polling and nothing else happens.
			if (!gfxData)
				Resources();
			else
			{
				// clusterMesh is null only before setup, so this block runs once.
				if (!clusterMesh)
				{
					cameraTransform = Camera.main.transform;
					mainCollider = gameObject.AddComponent<BoxCollider>();
					#region ParticleRendering
					var backgroundFilter = CreateBackgroundObject();
					var clusterFilter = CreateClusterObject();


					// Four vertices per particle. For example, 100 particles give 400 vertices and
					// 600 triangle indices.
					int referenceSize = particleAllocated * 4;

					//Particle material reference
					particlesOffset = new Vector2[referenceSize];
					particlesScale = new float[referenceSize];
					particlesIndex = new int[referenceSize];
					clusterVertices = new Vector3[referenceSize];
					backgroundVertices = new Vector3[referenceSize];

					Vector2[] _uvs = new Vector2[referenceSize];
					int[] _triangles = new int[particleAllocated * 6];
					for (int i = 0; i < particleAllocated; i++)
					{
						// UV corners follow the vertex order used by ParticlesCompute:
						// bottom-left, top-left, top-right, bottom-right. Triangles (3,1,2) and
						// (3,0,1) split each quad along its bottom-right to top-left diagonal.
						int index = i * 4;
						_uvs[index].x = 0;
						_uvs[index].y = 0;
						_uvs[index + 1].x = 0;
						_uvs[index + 1].y = 1;
						_uvs[index + 2].x = 1;
						_uvs[index + 2].y = 1;
						_uvs[index + 3].x = 1;
						_uvs[index + 3].y = 0;

						int index2 = i * 6;
						_triangles[index2] = 3 + index;
						_triangles[index2 + 1] = 1 + index;
						_triangles[index2 + 2] = 2 + index;
						_triangles[index2 + 3] = 3 + index;
						_triangles[index2 + 4] = index;
						_triangles[index2 + 5] = 1 + index;
					}

					// All vertices start at the origin, so the quads have zero area until
					// ParticlesCompute fills them.
					clusterMesh.vertices = clusterVertices;
					clusterMesh.uv = _uvs;
					clusterMesh.triangles = _triangles;
					clusterMesh.normals = new Vector3[referenceSize];
					clusterFilter.mesh = clusterMesh;

					// The background reuses the cluster UVs and triangles because background quad
					// i surrounds cluster quad i.
					backgroundMesh.vertices = backgroundVertices;
					backgroundMesh.uv = _uvs;
					backgroundMesh.triangles = _triangles;
					backgroundMesh.normals = new Vector3[referenceSize];
					backgroundFilter.mesh = backgroundMesh;
					#endregion
					CreateTextObjects();
					CreateImageObject();
					// imageApplied is passed as the image, so the replacement check inside fails
					// and the image stays as CreateImageObject already set it.
					BubbleUpdateSettings(
						new Color32(24, 217, 255, 255),
						new Color32(0, 53, 99, 255),

						new Color32(255, 255, 255,255),
						new Color32(7, 43, 75, 255),

						90,
						.08f,
						"Hello",
						imageApplied);
				}
				// Loading the type first lets the new offsets be computed in the same frame.
				ParticlesUpdateType();
				ParticlesQueueing();
			}
		}
		private void ParticlesUpdateType()
		{
			if (bubbleTypeLast != bubbleType)
			{
				bubbleTypeLast = bubbleType;
				switch (bubbleType)
				{
					case (BubbleType.Thought):
						BubbleTypeLoad(0, 0);
						break;
					case (BubbleType.Speech):
						BubbleTypeLoad(1, 1);
						break;
					default:
						break;
				}
			}
		}
		private void ParticlesQueueing()
		{
			// Accumulates compute steps at 60 per second. For example, a 0.05 s frame adds 3.0,
			// which runs ParticlesCompute three times; any fraction carries over to the next
			// frame.
			timeUntilCompute += Time.deltaTime * 60;
			while (timeUntilCompute >= 1)
			{
				ParticlesCompute();
				timeUntilCompute--;
			}

			// Runs at most once per frame. Mathf.Repeat keeps only the fraction and drops any
			// backlog, so 2.3 becomes 0.3.
			timeUntilUpdate += Time.deltaTime * 45;
			if (timeUntilUpdate >= 1)
			{
				ParticlesUpdate();
				timeUntilUpdate = Mathf.Repeat(timeUntilUpdate, 1);
			}
		}

		/// <summary>
		/// Local z offsets stack the layers toward the camera: background at 0, cluster at -0.01,
		/// outline at -0.02, text and image at -0.03.
		/// </summary>
		private MeshFilter CreateBackgroundObject()
		{
			GameObject _object = new GameObject("__background");
			_object.transform.parent = transform;
			MeshRenderer _renderer = _object.AddComponent<MeshRenderer>();
			// The material is created only when the shader exists. Otherwise backgroundMaterial
			// stays null.
			if (!gfxData.ShaderParticleAlpha)
			{
				Debug.LogError("Shader Particle Transparent Blend is missing from the GfxData bundle.\n");
			}
			else
			{
				backgroundMaterial = new Material(gfxData.ShaderParticleAlpha);
				backgroundMaterial.SetFloat("_AlphaOnly", 1);
				_renderer.material = backgroundMaterial;
			}
			MeshFilter _filter = _object.AddComponent<MeshFilter>();
			backgroundMesh = new Mesh { name = "__backgroundMesh" };
			return _filter;
		}
		private MeshFilter CreateClusterObject()
		{
			GameObject _object = new GameObject("__cluster");
			_object.transform.parent = transform;
			_object.transform.localPosition = new Vector3(0, 0, -.01f);
			MeshRenderer _renderer = _object.AddComponent<MeshRenderer>();
			if (!gfxData.ShaderParticleAlpha)
			{
				Debug.LogError("Shader Particle Transparent Blend is missing from the GfxData bundle.\n");
			}
			else
			{
				particleMaterial = new Material(gfxData.Shaders[9]);
				_renderer.material = particleMaterial;
			}
			MeshFilter _filter = _object.AddComponent<MeshFilter>();
			clusterMesh = new Mesh { name = "__clusterMesh" };
			return _filter;
		}
		/// <summary>
		/// The outline uses font element 1 and sits 0.01 behind the text, which uses element 0.
		/// ParticlesCompute sizes the collider from textRenderer.
		/// </summary>
		private void CreateTextObjects()
		{
			GameObject _object0 = new GameObject("__textOutline");
			_object0.transform.parent = transform;
			_object0.transform.localPosition = new Vector3(0, 0, -.02f);
			outlineComponent = TextMeshGenerate(_object0, 1, ref outlineMaterial);
			GameObject _object1 = new GameObject("__text");
			_object1.transform.parent = transform;
			_object1.transform.localPosition = new Vector3(0, 0, -.03f);
			textComponent = TextMeshGenerate(_object1, 0, ref textMaterial);
			textRenderer = textComponent.GetComponent<Renderer>();
		}
		private void CreateImageObject()
		{
			imageObject = new GameObject("__image");
			imageObject.transform.parent = transform;
			imageObject.transform.localPosition = new Vector3(0, 0, -.03f);
			// QuadCreate assigns imageMesh and imageMaterial through its ref parameters.
			QuadCreate(imageObject, ref imageMesh, ref imageMaterial);
			imageMaterial.SetTexture("_MainTex", imageApplied);
		}

		#region ComputeShaderMath
		/// <summary>
		/// Each particle becomes a quad centred at offset × spacing, with side scale × general
		/// scale; its background quad is 0.13 wider. For example, red 128 gives scale about 0.502,
		/// so with general scale 1, offset (3,-2) and spacing 0.5 the centre is (1.5,-1), the
		/// cluster half-side is about 0.251 and the background half-side is about 0.316.
		/// </summary>
		private void ParticlesCompute()
		{
			for (int i = 0; i < particleCount; i++)
			{
				int _index = i * 4;
				float _pScale = particlesScale[i] * particlesScaleGeneral;
				Vector2 _pOffset = particlesOffset[i] * particlesSpacing;

				//Cluster physical size.
				clusterVertices[_index + 0].x = -0.5f * _pScale + _pOffset.x;
				clusterVertices[_index + 0].y = -0.5f * _pScale + _pOffset.y;
				clusterVertices[_index + 1].x = -0.5f * _pScale + _pOffset.x;
				clusterVertices[_index + 1].y = 0.5f * _pScale + _pOffset.y;
				clusterVertices[_index + 2].x = 0.5f * _pScale + _pOffset.x;
				clusterVertices[_index + 2].y = 0.5f * _pScale + _pOffset.y;
				clusterVertices[_index + 3].x = 0.5f * _pScale + _pOffset.x;
				clusterVertices[_index + 3].y = -0.5f * _pScale + _pOffset.y;

				_pScale = _pScale + .13f;
				backgroundVertices[_index + 0].x = -0.5f * _pScale + _pOffset.x;
				backgroundVertices[_index + 0].y = -0.5f * _pScale + _pOffset.y;
				backgroundVertices[_index + 1].x = -0.5f * _pScale + _pOffset.x;
				backgroundVertices[_index + 1].y = 0.5f * _pScale + _pOffset.y;
				backgroundVertices[_index + 2].x = 0.5f * _pScale + _pOffset.x;
				backgroundVertices[_index + 2].y = 0.5f * _pScale + _pOffset.y;
				backgroundVertices[_index + 3].x = 0.5f * _pScale + _pOffset.x;
				backgroundVertices[_index + 3].y = -0.5f * _pScale + _pOffset.y;
			}
			// The collider matches the text's width and height, with a fixed depth of 0.04.
			Vector3 _textSize = textRenderer.bounds.size;
			mainCollider.size = new Vector3(_textSize.x, _textSize.y, .2f * .2f);
		}
		private void ParticlesUpdate()
		{
			clusterMesh.vertices = clusterVertices;
			backgroundMesh.vertices = backgroundVertices;

			// Looks along the camera's forward direction, not at the camera, so the bubble stays
			// parallel to the camera plane.
			transform.LookAt(transform.position + cameraTransform.rotation * Vector3.forward, cameraTransform.rotation * Vector3.up);

			// Colours set directly on the TextMesh components elsewhere are copied into their
			// materials here, once per change.
			Color _textColor = textComponent.color;
			Color _outlineColor = outlineComponent.color;
			if(textColorlast != _textColor)
			{
				textColorlast = _textColor;
				textMaterial.SetColor("_Color", _textColor);
			}
			if(outlineColorlast != _outlineColor)
			{
				outlineColorlast = _outlineColor;
				outlineMaterial.SetColor("_Color", _outlineColor);
			}

			// Uses Unity's object-to-bool conversion, so the image quad is hidden while no image
			// is set.
			imageObject.SetActive(imageApplied);
			if (imageAppliedLast != imageApplied)
			{
				imageAppliedLast = imageApplied;
				imageMaterial.SetTexture("_MainTex", imageApplied);
			}
		}
		#endregion

		private void BubbleTypeLoad(int mapID, int particleID)
		{

			// The map must be exactly 64x64. Otherwise nothing changes, including particleCount
			// and the textures.
			if(particleMaps[mapID].width != 64 || particleMaps[mapID].height != 64)
			{
				Debug.LogErrorFormat("Particlemap {0} was not 64x64 px.\n", mapID);
				return;
			}

			particleMaterial.SetTexture("_MainTex", particles[particleID]);
			backgroundMaterial.SetTexture("_MainTex", particles[particleID]);
			
			int particleCountLast = particleCount;
			particleCount = 0;

			//Particlemap imput.
			textureBuffer = particleMaps[mapID].GetPixels32(0);
			int _bufferCount = textureBuffer.Length;
			int _width = particleMaps[mapID].width;
			// GetPixels32 is row-major from the bottom row, so index i maps to x = i % 64 - 32 and
			// y = i / 64 - 32. For example, i = 2080 gives (0,0), the centre; offsets range from
			// -32 to 31.
			int _offset = _width / 2;

			for (int i = 0; i < _bufferCount; i++)
			{
				if (textureBuffer[i].r > 0 && textureBuffer[i].r >= particleCutoff)
				{
					// Pixels beyond the allocation are still counted, so the required total can be
					// reported below.
					if (particleCount < particleAllocated)
					{
						particlesIndex[particleCount] = i;
						particlesOffset[particleCount].x = i % _width - _offset;
						particlesOffset[particleCount].y = i / _width - _offset;
						particlesScale[particleCount] = textureBuffer[i].r / 255f;
					}
					
					particleCount++;
				}
			}

			#region Null_IndexParticles
			// Quads left over from a larger previous layout collapse to x 0 and y float.MinValue.
			// ParticlesCompute loops only up to particleCount, so they stay there.
			if (particleCount < particleCountLast)
			{
				for (int i = particleCount; i < particleCountLast; i++)
				{
					int _index = i * 4;
					clusterVertices[_index].x = 0;
					clusterVertices[_index].y = float.MinValue;
					clusterVertices[_index + 1].x = 0;
					clusterVertices[_index + 1].y = float.MinValue;
					clusterVertices[_index + 2].x = 0;
					clusterVertices[_index + 2].y = float.MinValue;
					clusterVertices[_index + 3].x = 0;
					clusterVertices[_index + 3].y = float.MinValue;
					
					backgroundVertices[_index].x = 0;
					backgroundVertices[_index].y = float.MinValue;
					backgroundVertices[_index + 1].x = 0;
					backgroundVertices[_index + 1].y = float.MinValue;
					backgroundVertices[_index + 2].x = 0;
					backgroundVertices[_index + 2].y = float.MinValue;
					backgroundVertices[_index + 3].x = 0;
					backgroundVertices[_index + 3].y = float.MinValue;
				}
			}
			#endregion

			// Clamps the count so only the first particleAllocated pixels in buffer order, from
			// the bottom rows, are drawn.
			if (particleAllocated < particleCount)
			{
				//This could be solved by generating new material buffers.
				Debug.LogErrorFormat("To few particles for map[{0}], allocate {1}.\n", mapID, particleCount);
				particleCount = particleAllocated;
			}
		}



		#region DefaultSettings
		/// <summary>
		/// renderer.material returns the renderer's own material instance. The shader is swapped on
		/// that instance, and the ref hands it out so _Color can later be set per bubble.
		/// </summary>
		private TextMesh TextMeshGenerate(GameObject textGameObject, int fontElement, ref Material material)
		{
			TextMesh textComponent = textGameObject.AddComponent<TextMesh>();

			textComponent.text = "";
			textComponent.color = new Color32(0, 153, 184, 255);
			textComponent.anchor = TextAnchor.MiddleCenter;
			textComponent.alignment = TextAlignment.Center;
			textComponent.characterSize = .06f;
			textComponent.fontSize = 90;
			textComponent.font = gfxData.Fonts[fontElement];
			textComponent.lineSpacing = 1;

			BubblesRenderer(textGameObject.GetComponent<MeshRenderer>());
			Renderer renderer = textGameObject.GetComponent<Renderer>();
			renderer.material = gfxData.Fonts[fontElement].material;
			renderer.material.shader = gfxData.ShaderText;
			material = renderer.material;
			return textComponent;
		}
		private void BubblesRenderer(Renderer renderer)
		{
			renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			renderer.receiveShadows = false;
			renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		}
		#endregion

		#region EssentialFramework
		/// <summary>
		/// Polls GfxData.Instance for up to gfxDataTimer seconds, starting at 10. On timeout it
		/// logs once and zeroes the timer, which stops polling and leaves gfxData null. Once the
		/// instance is found, the timer is zeroed as well.
		/// </summary>
		private void Resources()
		{
			if (!gfxData)
				//Kinda backup if there are cases where "EffectsConsole" can be bypasset...
				if (gfxDataTimer > 0)
				{
					gfxDataTimer -= Time.deltaTime;
					gfxData = GfxData.Instance;
					if (gfxDataTimer < 0)
					{
						Debug.LogError("BubbleMessage could not find: Effects.EffectsConsole.gfxData\nIs the \"GfxData\" resource loadad in this environment?\n");
						gfxDataTimer = 0;
					}
				}
			if (gfxData && gfxDataTimer > 0)
				gfxDataTimer = 0;
		}
		/// <summary>
		/// Builds a unit quad centred on the object, with vertices top-left, top-right,
		/// bottom-right, bottom-left. The UVs up, one, right and zero match that order, and the
		/// triangles are (0,1,2) and (0,2,3).
		/// </summary>
		private void QuadCreate(GameObject targetObject, ref Mesh mesh, ref Material material)
		{
			MeshRenderer _renderer = targetObject.AddComponent<MeshRenderer>();
			_renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			_renderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			_renderer.receiveShadows = false;
			_renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			if (!gfxData.ShaderParticleAlpha)
			{
				Debug.LogError("Shader Particle Transparent Blend is missing from GfxData.\n");
			}
			else
			{
				_renderer.material = new Material(gfxData.ShaderParticleAlpha);
				material = _renderer.material;
			}

			MeshFilter _filter = targetObject.AddComponent<MeshFilter>();

			int[] _triangles = { 0, 1, 2, 0, 2, 3 };
			Vector3[] _vertices = {
			new Vector3(-0.5f, 0.5f, 0),
			new Vector3(0.5f, 0.5f, 0),
			new Vector3(0.5f,-0.5f, 0),
			new Vector3(-0.5f,-0.5f, 0),
		};

			Vector2[] _uvs = { Vector2.up, Vector2.one, Vector2.right, Vector2.zero };

			mesh = new Mesh
			{
				name = "__quad",
				vertices = _vertices,
				triangles = _triangles,
				uv = _uvs,
			};
			mesh.MarkDynamic();
			mesh.RecalculateNormals();
			_filter.mesh = mesh;
		}
		#endregion

		/// <summary>
		/// Meshes made with new Mesh are not freed with their GameObjects, so they are destroyed
		/// here.
		/// </summary>
		private void OnDestroy()
		{
			Destroy(backgroundMesh);
			Destroy(clusterMesh);
			Destroy(imageMesh);
		}


		private GfxData gfxData;

		private Mesh backgroundMesh,
			clusterMesh;

		private Vector2[] particlesOffset;

		private Vector3[] backgroundVertices,
			clusterVertices;
		//Int's;
		private int[] particlesIndex;
		/// <summary>
		/// Number of loaded particles, at most particleAllocated after BubbleTypeLoad finishes.
		/// </summary>
		private int particleCount;
		private float[] particlesScale;
		/// <summary>
		/// Measured in pending steps, not seconds.
		/// </summary>
		private float timeUntilCompute;
		private float timeUntilUpdate;

		private Material backgroundMaterial,
			particleMaterial;
		private Transform cameraTransform;
		private Color32[] textureBuffer;
		private BoxCollider mainCollider;
		
		#region BubbleTextRender
		/// <summary>
		/// Starts at None, so a bubble left at None never triggers a load.
		/// </summary>
		BubbleType bubbleTypeLast = BubbleType.None;

		private Color textColorlast,
			outlineColorlast;
		private Material textMaterial,
			outlineMaterial;
		private Renderer textRenderer;
		private TextMesh textComponent,
			outlineComponent;

		private GameObject imageObject;
		private Material imageMaterial;
		private Mesh imageMesh;
		private Texture2D imageAppliedLast = null;
		#endregion

		/// <summary>
		/// Seconds left to wait for GfxData.Instance.
		/// </summary>
		private float gfxDataTimer = 10;
	}
}
