using System;
using UnityEngine;

namespace LearningPath
{
	/// <summary>
	/// Map of a course level: the prefab holding its path segments.
	/// </summary>
	[Serializable]
	public class MapData
	{
		/// <summary>
		/// Course ID.
		/// </summary>
		[SerializeField]
		[Tooltip("Course ID.")]
		int courseID = -1;

		/// <summary>
		/// Level index, -1 for any level of the course.
		/// </summary>
		[SerializeField]
		[Tooltip("Level index, -1 for any level of the course.")]
		int levelIndex = -1;

		/// <summary>
		/// Map prefab.
		/// </summary>
		[SerializeField]
		[Tooltip("Map prefab.")]
		GameObject mapPrefab = null;

		/// <summary>
		/// Gets or sets the course ID.
		/// </summary>
		/// <value>The course ID.</value>
		public int CourseID
		{
			get
			{
				return this.courseID;
			}
			set
			{
				this.courseID = value;
			}
		}

		/// <summary>
		/// Gets or sets the level index, -1 for any level.
		/// </summary>
		/// <value>The level index.</value>
		public int LevelIndex
		{
			get
			{
				return this.levelIndex;
			}
			set
			{
				this.levelIndex = value;
			}
		}

		/// <summary>
		/// Gets or sets the map prefab.
		/// </summary>
		/// <value>The map prefab.</value>
		public GameObject MapPrefab
		{
			get
			{
				return this.mapPrefab;
			}
			set
			{
				this.mapPrefab = value;
			}
		}
	}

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
