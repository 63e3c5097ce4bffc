using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PageCurl
{
	/// <summary>
	/// A two-page book whose page corners are dragged to curl a page over the spine. Left, Right, LeftNext and RightNext
	/// show only while a page curls: the turning page's front and back, and the page it uncovers. Released, the page
	/// completes its turn when its corner has crossed the spine and falls back otherwise, through the completion controller
	/// on the object if there is one.
	/// </summary>
	public class Book : MonoBehaviour
	{
		public delegate void DragPageToPointDelegate(Vector3 point);

		public Texture[] bookPages = new Texture[0];
		public bool interactable = true;
		/// <summary>The page on the right of the open spread (the left one is the page before).</summary>
		public int currentPage;
		[Range(0.1f, 2f)] public float ReleaseTime = 0.3f;

		public RawImage Left;
		public RawImage LeftNext;
		public RawImage Right;
		public RawImage RightNext;

		/// <summary>Whoever drives the page now (a reader's drag, the teaser); null when nobody does.</summary>
		public object Conductor;

		private FlipMode mode;
		private Vector3 corner;
		private bool completing;

		public int TotalPageCount { get { return bookPages.Length; } }

		public bool IsPageDragging { get; private set; }

		/// <summary>True while a page is curled, dragged or falling back into place.</summary>
		public bool IsActive { get; private set; }

		private Rect Area { get { return ((RectTransform)transform).rect; } }

		public Vector3 EndBottomLeft { get { return new Vector3(Area.xMin, Area.yMin); } }
		public Vector3 EndBottomRight { get { return new Vector3(Area.xMax, Area.yMin); } }
		public Vector3 SpineTop { get { return new Vector3((Area.xMin + Area.xMax) / 2f, Area.yMax); } }

		public void DragRightPageToPoint(Vector3 point)
		{
			// Only when a page exists at currentPage.
			if (currentPage >= TotalPageCount) return;
			// Example with currentPage 2: the turning page shows 2 on its front and 3 on its back,
			// and uncovers 4.
			StartDrag(FlipMode.RightToLeft, Right, Left, RightNext, currentPage, currentPage + 1, currentPage + 2);
			corner = point;
		}

		public void DragLeftPageToPoint(Vector3 point)
		{
			if (currentPage <= 0) return;
			// Mirrors the right drag: the front is currentPage-1, the back currentPage-2, and
			// currentPage-3 is uncovered.
			StartDrag(FlipMode.LeftToRight, Left, Right, LeftNext, currentPage - 1, currentPage - 2, currentPage - 3);
			corner = point;
		}

		public void ReleasePage()
		{
			if (!IsPageDragging) return;
			IsPageDragging = false;

			// The turn completes only when the corner has crossed the spine toward the other side.
			bool flip = (mode == FlipMode.RightToLeft) ? corner.x < SpineTop.x : corner.x > SpineTop.x;
			ICompletionController controller = GetComponent<ICompletionController>();

			if (controller != null)
			{
				if (flip) controller.StartFlipCompletion(this, mode);
				else controller.StartCancelCompletion(this, mode);
			}
			else
			{
				StartCoroutine(Complete(flip));
			}
		}

		private void OnDisable()
		{
			// Disabling stops the coroutine, so the flag is cleared here or no drag could ever
			// start again.
			completing = false;
		}

		private void StartDrag(FlipMode dragMode, RawImage front, RawImage back, RawImage next, int frontPage, int backPage, int nextPage)
		{
			if (IsPageDragging || completing) return;
			mode = dragMode;
			IsPageDragging = true;
			IsActive = true;
			Show(front, frontPage);
			Show(back, backPage);
			Show(next, nextPage);
		}

		private IEnumerator Complete(bool flip)
		{
			completing = true;
			Vector3 from = corner;
			// A completed turn ends on the far bottom corner; a cancelled one returns to its own.
			Vector3 end = (mode == FlipMode.RightToLeft) == flip ? EndBottomLeft : EndBottomRight;

			for (float time = 0f; time < ReleaseTime; time += Time.deltaTime)
			{
				corner = Vector3.Lerp(from, end, time / ReleaseTime);
				yield return null;
			}

			corner = end;
			// A spread holds two pages, so one turn moves by two.
			if (flip) currentPage += (mode == FlipMode.RightToLeft) ? 2 : -2;
			foreach (RawImage image in new[] { Left, LeftNext, Right, RightNext })
			{
				image.texture = null;
				image.gameObject.SetActive(false);
			}
			IsActive = false;
			completing = false;
		}

		private void Show(RawImage image, int index)
		{
			// An index outside bookPages shows a blank page.
			image.texture = (index >= 0 && index < bookPages.Length) ? bookPages[index] : null;
			image.gameObject.SetActive(true);
		}
	}
}
