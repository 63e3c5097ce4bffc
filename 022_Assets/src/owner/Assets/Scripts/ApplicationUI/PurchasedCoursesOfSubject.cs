/*
 * Builds one panel row for each purchased course that the content database knows and that has not
 * yet expired, each time the object is enabled. The rows are kept in a static dictionary keyed by
 * course ID and shared by every instance, and Awake instantiates a copy of each object that
 * dictionary holds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LibraryContent.Database;

namespace ApplicationUI
{
	public class PurchasedCoursesOfSubject : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Prefab of purchased course info.")]
		private GameObject purchasedCourseInfoPrefab = null;

		[SerializeField]
		[Tooltip("Panel of purchased course info.")]
		private Transform purchasedCourseInfoPanel = null;

		/// <summary>
		/// Static, so it outlives this component and still holds the rows from the last OnEnable
		/// run.
		/// </summary>
		static private Dictionary<int, GameObject> courseDictionary = new Dictionary<int,GameObject>();

		void Awake()
		{
			foreach (var instance in courseDictionary.Values)
			{
				Instantiate(instance);
			}
		}

		void OnEnable()
		{
			var accountManager = Accounts.AccountManager.Instance();
			var info = accountManager.Information.PurchasedCoursesInformation;
			if (info == null)
			{
				return;
			}
			var courses = info.PurchasedCourses;
			// On missing or empty purchase data the method returns before clearing, so earlier
			// rows stay on screen.
			if (courses == null || courses.Count <= 0)
			{
				return;
			}

			courseDictionary.Clear();

			foreach (var oldInfo in purchasedCourseInfoPanel.GetComponentsInChildren<PurchasedCourseInfo>())
			{
				Destroy(oldInfo.gameObject);
			}

			foreach (var course in courses)
			{
				ContentDatabase database = LibraryContent.ContentApplication.ContentDatabase;
				// Keys are strings, and Int32.Parse throws on a non-numeric key.
				int courseId = Int32.Parse(course.Key);
				Course courseInfo = database.GetCourseByID(courseId);

				if (courseInfo == null)
				{
					// Database에 없음.
					continue;
				}

				// 만료 일자 검사
				if (course.Value <= DateTime.UtcNow)
				{
					// 만료일.
					Debug.LogFormat("Course {0} is expired.", courseId);
					// An expiry equal to the current UTC time already counts as expired and gets
					// no row.
					continue;
				}

				var clone = Instantiate(purchasedCourseInfoPrefab);
				clone.transform.SetParent(purchasedCourseInfoPanel);
				var purchasedCourse = clone.GetComponent<PurchasedCourseInfo>();
				purchasedCourse.CourseNameText.text = courseInfo.Name;
				purchasedCourse.ExpiredDateText.text = course.Value.ToString();
				purchasedCourse.SwitchWarningImageByOneMonthSpan(course.Value);
				Debug.LogFormat("Course {0} is added.", courseId);

				// Add throws if two keys parse to the same ID, such as "7" and "07".
				courseDictionary.Add(courseId, clone);
			}
		}
	}
}
