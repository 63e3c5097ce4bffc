using LibraryContent;
using LibraryContent.Database;
using Profiles;
using UnityEngine;

namespace LearningPath
{
	/// <summary>
	/// Map data loader.
	/// </summary>
	public class MapDataLoader : MonoBehaviour
	{
		/// <summary>
		/// Default course ID
		/// </summary>
		[SerializeField]
		[Tooltip("Default course ID")]
		int defaultCourse = -1;

		/// <summary>
		/// Map data configuration.
		/// </summary>
		[SerializeField]
		[Tooltip("Map data configuration.")]
		MapDataConfiguration configuration = null;

		/// <summary>
		/// Learning path progression.
		/// </summary>
		[SerializeField]
		[Tooltip("Learning path progression.")]
		LearningPathProgression progression = null;

		/// <summary>
		/// The loaded course ID
		/// </summary>
		int loadedCourseID = -1;

		/// <summary>
		/// Content panel instance.
		/// </summary>
		[SerializeField]
		[Tooltip("Content panel instance.")]
		ContentPanel contentPanel = null;

		/// <summary>
		/// Gets or sets the configuration.
		/// </summary>
		/// <value>The configuration.</value>
		public MapDataConfiguration Configuration
		{
			get
			{
				return this.configuration;
			}
			set
			{
				this.configuration = value;
			}
		}

		/// <summary>
		/// The instantiated learning path game object.
		/// </summary>
		GameObject learningPathMapObject;

		/// <summary>
		/// The currently loaded level
		/// </summary>
		int loadedLevel;

		/// <summary>
		/// When enabled, loads course from profile settings.
		/// </summary>
		bool loadCourseFromProfile;

		// Find learning path generator.
		void Start()
		{
			if (this.progression == null)
			{
				GetProgressionInstance();
			}

			LoadCourseFromProfile();
		}

		void OnEnable()
		{
			loadCourseFromProfile = true;
		}

		void Update()
		{
			// The profile might not be ready when MapDataLoader is activated, in which
			// case we need to try again on some future update cycle.
			if (loadCourseFromProfile)
			{
				LoadCourseFromProfile();
			}
		}

		/// <summary>
		/// Gets the progression instance.
		/// </summary>
		void GetProgressionInstance()
		{
			Debug.LogFormat("Trying to find LearningPathProgression object.");
			this.progression = this.gameObject.GetComponentInChildren<LearningPathProgression>();
			if (this.progression != null)
			{
				Debug.LogFormat(this.progression.gameObject, "Found LearningPathProgression {0}", this.progression.gameObject.name);
			}
		}

		void LoadCourseFromProfile()
		{
			int courseID = GetProfileCourseID();
			if (courseID == -1)
			{
				Debug.LogFormat("Selecting default course: {0}", defaultCourse);
				courseID = defaultCourse;
			}

			LoadCourse(courseID, 0);

			this.loadCourseFromProfile = false;
		}

		/// <summary>
		/// Loads the course.
		/// </summary>
		/// <param name="courseID">Course I.</param>
		/// <param name="levelIndex">Level index.</param>
		public void LoadCourse(int courseID, int levelIndex)
		{
			ContentDatabase contentDB = LibraryContent.ContentApplication.ContentDatabase;
			if (courseID != this.loadedCourseID || this.loadedLevel != levelIndex)
			{
				Debug.LogFormat("Selected course ID: {0}, {1}", courseID, levelIndex);
				if (this.contentPanel != null)
				{
					this.contentPanel.ChangeContentNode(-1, null, -1);
				}
				DestroyLoadedPathObject();
				if (courseID != -1)
				{
					var mapData = FindDataForCourse(courseID, levelIndex);
					if (mapData == null)
					{
						mapData = FindDataForCourse(courseID, -1);
					}
					if (mapData != null)
					{
						this.learningPathMapObject = InstantiatePathFromMapData(mapData);
						LearningPath[] pathSegments = FindPathSegments(this.learningPathMapObject);
						this.progression.SetPathSegments(pathSegments);
					}
					else
					{
						Debug.LogErrorFormat("Couldn't find map data for course: {0}, {1}", courseID, levelIndex);
					}

					var course = contentDB.GetCourseByID(courseID);
					if (course != null)
					{
						this.progression.SetCourse(course);
					}
					else
					{
						Debug.LogErrorFormat("Couldn't find course with ID: {0}", courseID);
					}
				}
				this.loadedLevel = levelIndex;
				this.loadedCourseID = courseID;
			}
		}

		/// <summary>
		/// Finds the data for course associated with courseID and levelIndex.
		/// </summary>
		/// <returns>The data for course.</returns>
		/// <param name="courseID">Course I.</param>
		/// <param name="levelIndex">Level index.</param>
		MapData FindDataForCourse(int courseID, int levelIndex)
		{
			MapData mapData = null;

			var mapDatas = configuration.MapData;
			int count = (mapDatas != null) ? mapDatas.Length : 0;
			for (int i = 0; i < count; ++i)
			{
				var data = mapDatas[i];
				if (data.CourseID == courseID &&
					data.LevelIndex == levelIndex)
				{
					mapData = data;
					break;
				}
			}

			return mapData;
		}

		/// <summary>
		/// Instantiates the learning path prefab from map data.
		/// </summary>
		/// <returns>The instantiated learning path prefab.</returns>
		/// <param name="mapData">Map data.</param>
		GameObject InstantiatePathFromMapData(MapData mapData)
		{
			if (mapData == null)
			{
				Debug.LogError("Can't instantiate learning path map for course, mapData is null.");
				return null;
			}

			if (mapData.MapPrefab == null)
			{
				Debug.LogError("Can't instantiate learning path map for course, prefab is null.");
				return null;
			}

			var go = Instantiate(mapData.MapPrefab);
			go.transform.SetParent(transform, true);
			go.transform.localPosition = Vector3.zero;
			return go;
		}

		/// <summary>
		/// Finds the path segments in parentObject.
		/// </summary>
		/// <returns>The path segments.</returns>
		/// <param name="parentObject">Parent object.</param>
		LearningPath[] FindPathSegments(GameObject parentObject)
		{
			if (parentObject == null)
			{
				Debug.LogError("Can't find path segments, parentObject is null.");
				return null;
			}

			return parentObject.GetComponentsInChildren<LearningPath>();
		}

		/// <summary>
		/// Finds the exam buttons in parentObject.
		/// </summary>
		/// <returns>The exam buttons.</returns>
		/// <param name="parentObject">Parent object.</param>
		LearningExamButton[] FindExamButtons(GameObject parentObject)
		{
			if (parentObject == null)
			{
				Debug.LogError("Can't find exam buttons, parentObject is null.");
				return null;
			}

			return parentObject.GetComponentsInChildren<LearningExamButton>();
		}

		/// <summary>
		/// Destroys the loaded path object.
		/// </summary>
		void DestroyLoadedPathObject()
		{
			if (this.learningPathMapObject != null)
			{
				Destroy(this.learningPathMapObject);
			}
		}

		/// <summary>
		/// Gets the current profile's selected course ID.
		/// </summary>
		/// <returns>The profile I.</returns>
		int GetProfileCourseID()
		{
			int courseID = -1;

			ProfilesManager profilesManager = ProfilesManager.GetProfileManager(Application.persistentDataPath);
			if (profilesManager.Selection.HasSelectedProfile)
			{
				int selectedProfileID = profilesManager.Selection.SelectedProfile;
				ProfilesData.ProfileData profileData = profilesManager.Data.GetProfileData(selectedProfileID);
				if (profileData != null)
				{
					if (!int.TryParse(profileData.SelectedCourse, out courseID))
					{
						courseID = -1;
					}
				}
			}
			else
			{
				Debug.LogFormat("No selected profile. Can't load course ID.");
			}

			return courseID;
		}
	}
}
