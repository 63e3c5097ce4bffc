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
		[SerializeField]
		int courseID = -1;

		/// <summary>
		/// Level index, -1 for any level of the course.
		/// </summary>
		[SerializeField]
		int levelIndex = -1;

		[SerializeField]
		GameObject mapPrefab = null;

		public int CourseID
		{
			get
			{
				return this.courseID;
			}
		}

		public int LevelIndex
		{
			get
			{
				return this.levelIndex;
			}
		}

		public GameObject MapPrefab
		{
			get
			{
				return this.mapPrefab;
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
