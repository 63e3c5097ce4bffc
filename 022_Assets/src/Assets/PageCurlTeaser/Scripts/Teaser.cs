/*
 * Plays an idle hint on a Book by dragging a page corner part way across and releasing it. Update
 * counts time while the book is interactable and no page is curled or dragged by another
 * controller. It tease first after IdleTime, then every RepeatTime. Mode picks the right or left
 * page. The Tease coroutine claims the book through Conductor, blocks raycasts on the four page
 * graphics while running, and stops early if something else takes over. OnDisable restores
 * raycasts and releases the page if this component still owns it.
 */
using System.Collections;
using UnityEngine;

namespace PageCurl
{
	[RequireComponent(typeof(Book))]
	public class Teaser : MonoBehaviour
	{
		public FlipMode Mode;

		public Book ControlledBook;

		[Range(1f, 30f)] public float  IdleTime   = 5f;
		[Range(1f, 30f)] public float  RepeatTime = 5f;
		public float                Timer;
		[Range(0.1f, 2f)] public float TeaseMoveTime = 0.5f;
		[Range(0.1f, 2f)] public float TeaseHoldTime = 0.5f;
		[Range(0f, 1f)]   public float PageTeaseX    = 0.2f;
		[Range(0f, 1f)]   public float PageTeaseY    = 0.15f;


		/// <summary>
		/// Awake sets this to true regardless of the inspector value.
		/// </summary>
		[Header("Runtime Debug")] public bool IsActive = true;

		private bool isTeasing;
		private bool idleTeasing;

		void Reset()
		{
			ControlledBook = GetComponent<Book>();
		}

		void Awake()
		{
			if (ControlledBook == null)
				ControlledBook = GetComponent<Book>();
			IsActive = true;
		}

		void OnDisable()
		{
			EnablePageRaycasting();
			Timer = 0f;
			// Only releases the page when this teaser still controls the book, so a user drag is
			// left alone.
			if (ControlledBook.Conductor == this)
			{
				ControlledBook.ReleasePage();
				ControlledBook.Conductor = null;
			}
			isTeasing = false;
		}

		void Update()
		{
			if (!IsActive
			    || !ControlledBook.interactable
			    || (ControlledBook.IsPageDragging && ControlledBook.Conductor != this))
			{
				// Clearing idleTeasing here means the next hint after an interruption waits the
				// longer IdleTime again.
				Timer         = 0f;
				idleTeasing = false;
				return;
			}

			if (IsPageCurlActive || isTeasing)
			{
				Timer = 0f;
			}
			else
			{
				Timer += Time.deltaTime;
				// After the first hint idleTeasing is true, so later hints use RepeatTime.
				if (Timer > (idleTeasing ? RepeatTime : IdleTime))
					StartTeasing();
			}
		}

		public void StartTeasing()
		{
			if (Mode == FlipMode.RightToLeft)
				TeaseRightPage();
			else
				TeaseLeftPage();
		}

		public void TeaseRightPage()
		{
			if (isTeasing) return;
			// There is no page left to show on the right at the end of the book.
			if (ControlledBook.currentPage >= ControlledBook.TotalPageCount) return;
			idleTeasing = true;
			// Example: with EndBottomRight.x at 400, EndBottomLeft.x at -400 and PageTeaseX at
			// 0.2, teaseX is 400 minus 160, which is 240. Y moves 15 percent of the way toward the
			// spine top.
			var teaseX      = Mathf.Lerp(ControlledBook.EndBottomRight.x, ControlledBook.EndBottomLeft.x, PageTeaseX);
			var teaseY      = Mathf.Lerp(ControlledBook.EndBottomRight.y, ControlledBook.SpineTop.y, PageTeaseY);
			var teasePoint  = new Vector3(teaseX, teaseY);
			StartCoroutine(Tease(ControlledBook.EndBottomRight, teasePoint, TeaseMoveTime, ControlledBook.DragRightPageToPoint));
		}

		public void TeaseLeftPage()
		{
			if (isTeasing) return;
			// On the first page there is no left page to turn back.
			if (ControlledBook.currentPage <= 0) return;
			idleTeasing = true;
			var teaseX      = Mathf.Lerp(ControlledBook.EndBottomLeft.x, ControlledBook.EndBottomRight.x, PageTeaseX);
			var teaseY      = Mathf.Lerp(ControlledBook.EndBottomLeft.y, ControlledBook.SpineTop.y, PageTeaseY);
			var teasePoint  = new Vector3(teaseX, teaseY);
			StartCoroutine(Tease(ControlledBook.EndBottomLeft, teasePoint, TeaseMoveTime, ControlledBook.DragLeftPageToPoint));
		}

		/// <summary>
		/// Runs in three phases: move the corner to the target over duration, hold for
		/// TeaseHoldTime, then release and wait while the book stays active and still names this as
		/// Conductor. Only after that are raycasts and ownership restored. Each loop also stops as
		/// soon as another controller replaces this one as Conductor.
		/// </summary>
		private IEnumerator Tease(Vector3 start, Vector3 target, float duration, Book.DragPageToPointDelegate dragPageToPoint)
		{
			isTeasing        = true;
			DisablePageRaycasting();
			float time       = 0;
			ControlledBook.Conductor = this;
			while (time < duration && ControlledBook.Conductor == this)
			{
				time += Time.deltaTime;
				// Clamping makes the final frame land exactly on the target even if the elapsed
				// time overshoots duration.
				var t     = Mathf.Clamp01(time / duration);
				var point = Vector3.Lerp(start, target, t);
				dragPageToPoint(point);
				yield return new WaitForEndOfFrame();
			}
			time = 0;
			while (time < TeaseHoldTime && ControlledBook.Conductor == this)
			{
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			if (ControlledBook.Conductor == this)
				ControlledBook.ReleasePage();
			while (ControlledBook.IsActive && ControlledBook.Conductor == this)
			{
				yield return new WaitForEndOfFrame();
			}
			EnablePageRaycasting();
			ControlledBook.Conductor = null;
			isTeasing = false;
		}

		/// <summary>
		/// True when any of the four page graphics is a RawImage that has a texture and is active
		/// and enabled, which Update treats as a page curl in progress.
		/// </summary>
		private bool IsPageCurlActive
		{
			get
			{
				bool isActive = true;
				return IsGraphicTextureActive(ControlledBook.LeftNext)
					   || IsGraphicTextureActive(ControlledBook.Left)
					   || IsGraphicTextureActive(ControlledBook.Right)
					   || IsGraphicTextureActive(ControlledBook.RightNext) == isActive;
			}
		}

		private bool IsGraphicTextureActive(UnityEngine.UI.MaskableGraphic graphic)
		{
			bool isActive = true;
			UnityEngine.UI.RawImage raw = graphic as UnityEngine.UI.RawImage;
			return raw != null && raw.texture != null && raw.isActiveAndEnabled == isActive;
		}

		/// <summary>
		/// Keeps pointer input from grabbing the pages while the hint animation drives them.
		/// </summary>
		private void DisablePageRaycasting()
		{
			ControlledBook.LeftNext.raycastTarget  = false;
			ControlledBook.Left.raycastTarget      = false;
			ControlledBook.Right.raycastTarget     = false;
			ControlledBook.RightNext.raycastTarget = false;
		}

		private void EnablePageRaycasting()
		{
			ControlledBook.LeftNext.raycastTarget  = true;
			ControlledBook.Left.raycastTarget      = true;
			ControlledBook.Right.raycastTarget     = true;
			ControlledBook.RightNext.raycastTarget = true;
		}
	}
}
