/*
 * Draws a vertical gradient on a child quad. Update keeps trying to build the quad until a GfxData
 * instance exists. GradientApply then writes the chosen background's top and bottom colours into
 * the mesh's vertex colours. Setting Background re-applies the colours at once when the mesh
 * exists; otherwise the new value is used when the quad is built. This component owns the mesh and
 * destroys it with itself.
 */
using UnityEngine;

namespace Effects.Background
{
	/// <summary>
	/// A background quad coloured with a vertical gradient, from the top colour down to the bottom colour of the chosen
	/// background. Place it behind the scene. Requires GfxData instance running in level to get references.
	/// </summary>
	public class BackgroundGradient : MonoBehaviour
	{
		public enum BackgroundEnum
		{
			Morning,
			Day,
			Evening,
			Night,
		}

		#region EDITOR VARIABLES
		[SerializeField, Tooltip("The background shown.")]
		private BackgroundEnum background = BackgroundEnum.Day;

		[SerializeField, Tooltip("Top colour of each background, in the order of BackgroundEnum.")]
		private Color[] topColors = {
			new Color32(255, 183, 148, 255),
			new Color32(64, 164, 255, 255),
			new Color32(92, 60, 140, 255),
			new Color32(7, 18, 48, 255),
		};

		[SerializeField, Tooltip("Bottom colour of each background, in the order of BackgroundEnum.")]
		private Color[] bottomColors = {
			new Color32(255, 236, 196, 255),
			new Color32(196, 233, 255, 255),
			new Color32(255, 150, 90, 255),
			new Color32(26, 88, 151, 255),
		};
		#endregion //EDITOR VARIABLES


		public BackgroundEnum Background
		{
			set
			{
				background = value;
				GradientApply();
			}
		}

		private void Update()
		{
			// An unset mesh means initialization has not succeeded yet, so this retries every
			// frame while GfxData is missing.
			if (!gradientMesh)
				GradientInitialize();
		}

		private void GradientInitialize()
		{
			GfxData gfxData = GfxData.Instance;
			if (!gfxData)
				return;

			GameObject gradientObject = new GameObject("__gradient");
			gradientObject.transform.parent = transform;
			gradientObject.transform.localPosition = Vector3.zero;
			gradientObject.transform.localRotation = Quaternion.identity;
			// Assigning the parent keeps the world transform, so local position, rotation and
			// scale are reset to make the quad follow this object exactly.
			gradientObject.transform.localScale = Vector3.one;

			MeshRenderer gradientRenderer = gradientObject.AddComponent<MeshRenderer>();
			gradientRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			gradientRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			gradientRenderer.receiveShadows = false;
			gradientRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			gradientRenderer.material = new Material(gfxData.ShaderParticleAlpha);

			// A 1×1 quad centred on the origin. Its vertices run top-left, top-right,
			// bottom-right, bottom-left, which the colour order in GradientApply relies on.
			gradientMesh = new Mesh
			{
				name = "__gradientMesh",
				vertices = new[] { new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, -0.5f, 0) },
				triangles = new[] { 0, 1, 2, 0, 2, 3 },
				uv = new[] { Vector2.up, Vector2.one, Vector2.right, Vector2.zero },
			};
			gradientMesh.RecalculateNormals();
			gradientObject.AddComponent<MeshFilter>().sharedMesh = gradientMesh;
			GradientApply();
		}

		private void GradientApply()
		{
			if (!gradientMesh)
				return;

			// The enum value indexes both colour arrays, so each array needs an entry for every
			// value; Night (3) reads topColors[3] and bottomColors[3].
			int index = (int)background;
			Color top = topColors[index];
			Color bottom = bottomColors[index];
			gradientMesh.colors = new[] { top, top, bottom, bottom };
		}

		private void OnDestroy()
		{
			Destroy(gradientMesh);
		}


		private Mesh gradientMesh;
	}
}
