/*
 * Drives a row of page-indicator buttons and previous/next buttons for a SwipeMove pager. A page
 * change comes either from SetPageIndex, which pushes the index into SwipeMove, or from a user
 * swipe, which Update picks up by polling SwipeMove.PageIndex. Either way UpdateButtonState shows
 * an arrow only when the neighbouring page exists and is enabled. UpdatePageMarker then picks the
 * current indicator and spreads its neighbours apart, and Update eases every indicator's scale and
 * position toward those targets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ApplicationUI
{
	public class FreemiumNavigation : MonoBehaviour
	{
		public bool CanNavigateNext
		{
			get
			{
				// A neighbouring page counts only if it exists and its isEnabled flag is set.
				return this.pageIndex < this.pages.Length - 1 && this.pages[this.pageIndex + 1].isEnabled;
			}
		}

		public bool CanNavigatePrev
		{
			get
			{
				return this.pageIndex > 0 && this.pages[this.pageIndex - 1].isEnabled;
			}
		}

		public void SetPageNext()
		{
			this.SetPageIndex(this.pageIndex + 1);
		}

		public void SetPagePrev()
		{
			this.SetPageIndex(this.pageIndex - 1);
		}

		public void SetPageIndex(int page)
		{
			this.pageIndex = Mathf.Clamp(page, 0, this.pages.Length);
			this.swipeMove.SetPage(this.pageIndex);
			this.UpdateButtonState();
			this.UpdatePageMarker();
		}

		private void Start()
		{
			for (int i = 0; i < this.pages.Length; i++)
			{
				Button pageButton = this.pages[i].pageButton;
				RectTransform component = pageButton.GetComponent<RectTransform>();
				// Indicator home positions are captured here once. UpdatePageMarker offsets from
				// them, so marker changes made before Start use zero vectors.
				this.pages[i].originalLocalPosition = component.localPosition;
				this.pages[i].targetLocalPosition = component.localPosition;
			}
		}

		private void Update()
		{
			// Swipes change SwipeMove's page without calling SetPageIndex, so the index is
			// resynced here and the arrows and marker are refreshed.
			if (this.swipeMove.PageIndex != this.pageIndex)
			{
				this.pageIndex = this.swipeMove.PageIndex;
				this.UpdateButtonState();
				this.UpdatePageMarker();
			}
			for (int i = 0; i < this.pages.Length; i++)
			{
				Button pageButton = this.pages[i].pageButton;
				RectTransform component = pageButton.GetComponent<RectTransform>();
				if (pageButton != this.currentPageButton)
				{
					component.localScale = Vector3.MoveTowards(component.localScale, new Vector3(this.normalPageScale, this.normalPageScale, this.normalPageScale), this.indicatorScaleSpeed * Time.deltaTime);
				}
				else
				{
					component.localScale = Vector3.MoveTowards(component.localScale, new Vector3(this.currentPageScale, this.currentPageScale, this.currentPageScale), this.indicatorScaleSpeed * Time.deltaTime);
				}
				// Position eases at a fixed 100 local units per second, independent of
				// indicatorScaleSpeed.
				component.localPosition = Vector3.MoveTowards(component.localPosition, this.pages[i].targetLocalPosition, 100f * Time.deltaTime);
			}
		}

		private void UpdateButtonState()
		{
			this.nextButton.gameObject.SetActive(this.CanNavigateNext);
			this.prevButton.gameObject.SetActive(this.CanNavigatePrev);
		}

		private void UpdatePageMarker()
		{
			Button pageButton = null;
			if (this.pageIndex < this.pages.Length)
			{
				pageButton = this.pages[this.pageIndex].pageButton;
			}
			this.currentPageButton = pageButton;
			for (int i = 0; i < this.pages.Length; i++)
			{
				// All targets are reset first, so indicators pushed aside for an earlier page
				// return home.
				this.pages[i].targetLocalPosition = this.pages[i].originalLocalPosition;
			}
			// Only the two direct neighbours move: with pageIndex 2 and spacing 5, page 1 targets
			// its home x minus 5 and page 3 targets its home x plus 5.
			int num = this.pageIndex - 1;
			if (num >= 0)
			{
				Vector3 targetLocalPosition = this.pages[num].originalLocalPosition;
				targetLocalPosition.x -= this.currentPageSpacing;
				this.pages[num].targetLocalPosition = targetLocalPosition;
			}
			int num2 = this.pageIndex + 1;
			if (num2 < this.pages.Length)
			{
				Vector3 targetLocalPosition2 = this.pages[num2].originalLocalPosition;
				targetLocalPosition2.x += this.currentPageSpacing;
				this.pages[num2].targetLocalPosition = targetLocalPosition2;
			}
		}

		private int pageIndex;

		[SerializeField]
		private Button prevButton;

		[SerializeField]
		private Button nextButton;

		private Button currentPageButton;

		[SerializeField]
		private SwipeMove swipeMove;

		[SerializeField]
		private FreemiumNavigation.NavigationPage[] pages = new FreemiumNavigation.NavigationPage[0];

		[SerializeField]
		private float indicatorScaleSpeed = 4f;

		[SerializeField]
		private float currentPageSpacing = 5f;

		[SerializeField]
		private float currentPageScale = 1.2f;

		[SerializeField]
		private float normalPageScale = 1f;

		[Serializable]
		private class NavigationPage
		{
			public NavigationPage()
			{
			}

			[SerializeField]
			public string pageName = string.Empty;

			[SerializeField]
			public Button pageButton;

			[SerializeField]
			public bool isEnabled = true;

			public Vector3 originalLocalPosition;

			public Vector3 targetLocalPosition;
		}
	}
}
