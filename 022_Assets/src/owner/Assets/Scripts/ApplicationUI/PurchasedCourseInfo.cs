/*
 * Shows a purchased course's name and expiry text, exposed read-only for other code to fill in,
 * and turns a warning image on when expiry is under 30 days away. On Start it resets the scale and
 * rotation of its own and every child RectTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace ApplicationUI
{
	public class PurchasedCourseInfo : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("Course name Text.")]
		private Text courseNameText = null;

		public Text CourseNameText
		{
			get
			{
				return courseNameText;
			}
		}

		[SerializeField]
		[Tooltip("Expired date Text.")]
		private Text expiredDateText = null;

		public Text ExpiredDateText
		{
			get
			{
				return expiredDateText;
			}
		}

		[SerializeField]
		[Tooltip("Warning image if less than one month.")]
		private Image warningImage = null;

		public void SwitchWarningImageByOneMonthSpan(DateTime expiredDate)
		{
			TimeSpan span = expiredDate.Subtract(DateTime.UtcNow);
			// Days truncates toward zero, so 29 days 23 hours yields 29 and shows the warning; a
			// date already past gives a negative count, which also shows it.
			int spanDays = span.Days;
			// This is just 30.
			int oneMonthDays = TimeSpan.FromDays(30).Days;
			warningImage.enabled = spanDays < oneMonthDays;

			Debug.LogFormat("Warning icon if less than on month : {0} - {1} = {2}", DateTime.Now.ToString(), expiredDate.ToString(), spanDays);
		}

		void Start()
		{
			ResetRectTransformScaleAndRotation(GetComponent<RectTransform>());

			var rectTransforms = GetComponentsInChildren<RectTransform>();
			foreach (var rectTransform in rectTransforms)
			{
				ResetRectTransformScaleAndRotation(rectTransform);
			}
		}

		void ResetRectTransformScaleAndRotation(RectTransform rectTransform)
		{
			if (rectTransform == null)
			{
				return;
			}

			rectTransform.localScale = Vector3.one;
			rectTransform.localRotation = Quaternion.identity;
		}
	}
}
