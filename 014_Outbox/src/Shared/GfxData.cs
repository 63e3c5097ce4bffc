using UnityEngine;

namespace Effects
{
	/// <summary>	
    /// Gfx data keeper and loader, which can be instanced to hold our effect-asset-data (and global settings). 
    /// - Resource data - VisualEffectsGraphics-prefab
	/// - Graphical assets for our effects.
	/// - Referenced, can be instanced in playmode.
	/// </summary>
	public class GfxData : MonoBehaviour
	{
		#region EDITOR VARIABLES
		[SerializeField, Tooltip("Shader reference.")]
		private Shader shaderParticleAlpha = null;

		[SerializeField, Tooltip("Shader reference.")]
		private Shader shaderText = null;

		[SerializeField, Tooltip("Shader references for generated materials")]
		private Shader[] shaders = null;

		[SerializeField, Tooltip("Effect textures.")]
		private Texture2D[] textures = null;

		[SerializeField, Tooltip("Fonts and variants thereof, used in various effects.")]
		private Font[] fonts = null;

		[SerializeField, Tooltip("A font used in some texteffects.")]
		private Font fontBadaRegular = null;

		[SerializeField, Tooltip("A font used in the outline texteffect.")]
		private Font fontBadaBold = null;

		[SerializeField, Tooltip("The generated (through test) performance value of this device.")]
		private float devicePerformance = -1;

		[SerializeField, Tooltip("The Best resolution for this device due to performance.")]
		private Vector2 deviceResolution = Vector2.zero;
		#endregion //EDITOR VARIABLES


		#region INSTANCED STATIC REFERENCES AND PROPERTIES
		private static GfxData gfxData;
		/// <summary>	Instanced referencing. Use to reference instanced gfxdata, if any. </summary>
		public static GfxData Instance
		{
			get { return gfxData; }
			internal set { gfxData = value; }
		}
		#endregion //INSTANCED STATIC REFERENCES AND PROPERTIES

		public Shader[] Shaders
		{
			get { return shaders; }
		}

		public Shader ShaderParticleAlpha
		{
			get { return shaderParticleAlpha; }
		}

		public Shader ShaderText
		{
			get { return shaderText; }
		}

		public Texture2D[] Textures
		{
			get { return textures; }
		}

		public Font[] Fonts
		{
			get { return fonts; }
		}

		public float DevicePerformance
		{
			get { return devicePerformance; }
			set { devicePerformance = value; }
		}

		public Vector2 DeviceResolution
		{
			get { return deviceResolution; }
			set { deviceResolution = value; }
		}

		public Font FontBadaRegular
		{
			get { return fontBadaRegular; }
		}

		public Font FontBadaBold
		{
			get { return fontBadaBold; }
		}

		private void Start()
		{
			//When set in editor, refernce instance.
			if (Instance == null)
				Instance = this;
		}

		private void OnDestroy()
		{
			//If we're destroying ourselves, and we are instance, we clear the reference.
			if (gfxData == this)
				gfxData = null;
		}
	}
}
