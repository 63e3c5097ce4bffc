using UnityEngine;

namespace LearningLibrary
{
	/// <summary>
	/// Backend development configuration.
	/// This holds text assets for configuring access to development backends.
	/// </summary>
	public class BackendEditorConfiguration : ScriptableObject
	{
		// Development backend configuration text.
		[SerializeField]
		[Tooltip("Development configuration asset.")]
		private TextAsset developmentConfiguration;

		// Staging backend configuration text.
		[SerializeField]
		[Tooltip("Staging configuration asset.")]
		private TextAsset stagingConfiguration;

		// Production backend configuration text.
		[SerializeField]
		[Tooltip("Production configuration asset.")]
		private TextAsset productionConfiguration;


		/// <summary>
		/// Gets or sets the development configuration.
		/// </summary>
		/// <value>The development configuration.</value>
		public TextAsset Development
		{
			get { return this.developmentConfiguration; }
			set { this.developmentConfiguration = value; }
		}


		/// <summary>
		/// Gets or sets the staging configuration.
		/// </summary>
		/// <value>The staging configuration.</value>
		public TextAsset Staging
		{
			get { return this.stagingConfiguration; }
			set { this.stagingConfiguration = value; }
		}


		/// <summary>
		/// Gets or sets the production configuration.
		/// </summary>
		/// <value>The production configuration.</value>
		public TextAsset Production
		{
			get { return this.productionConfiguration; }
			set { this.productionConfiguration = value; }
		}
	}
}
