using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Backend runtime configuration.
	/// This holds references to resources for backend configuration at runtime.
	/// </summary>
	public class BackendRuntimeConfiguration : ScriptableObject
	{
		// Configuration asset.
		[SerializeField]
		[Tooltip("Backend configuration asset.")]
		private TextAsset configurationAsset;


		/// <summary>
		/// Gets or sets the configuration asset.
		/// </summary>
		/// <value>The configuration text.</value>
		public TextAsset ConfigurationAsset
		{
			get { return this.configurationAsset; }
			set { this.configurationAsset = value; }
		}


		/// <summary>
		/// Gets the configuration text.
		/// </summary>
		/// <value>The configuration text.</value>
		public string ConfigurationText
		{
			get { return this.configurationAsset != null ? this.configurationAsset.text : string.Empty; }
		}
	}
}
