using UnityEngine;

namespace LearningPath
{
	/// <summary>
	/// Map configuration asset.
	/// </summary>
	[CreateAssetMenu(fileName="New LocalMapDataConfiguration.asset", menuName="LearningPath/Local Map Configuration", order=99)]
	public class MapDataConfiguration : ScriptableObject
	{
		/// <summary>
		/// The map data array.
		/// </summary>
		[SerializeField]
		MapData[] mapData = null;

		/// <summary>
		/// Gets or sets the map data.
		/// </summary>
		/// <value>The map data.</value>
		public MapData[] MapData
		{
			get
			{
				return this.mapData;
			}
			set
			{
				this.mapData = value;
			}
		}
	}
}
