using UnityEngine;

namespace WelveTro.Books
{
	/// <summary>
	/// Base class for the page turning animation styles of a <see cref="Book"/>.
	/// </summary>
	public abstract class BookAnimator : MonoBehaviour
	{
		/// <summary>
		/// Returns if this book is currently animating.
		/// </summary>
		public abstract bool IsAnimating
		{
			get;
		}

		/// <summary>
		/// Returns if this book is currently being dragged.
		/// </summary>
		public abstract bool IsDragged
		{
			get;
		}

		/// <summary>
		/// Sets the page textures to dirty so that they'll redraw.
		/// </summary>
		public abstract void SetTexturesDirty();

		/// <summary>
		/// Starts dragging the left page.
		/// </summary>
		/// <returns>True if the left page was able to start dragging, false otherwise.</returns>
		public abstract bool DragLeftPage();

		/// <summary>
		/// Starts dragging the right page.
		/// </summary>
		/// <param name="hint">If the drag is a hint.</param>
		/// <returns>True if the right page was able to start dragging, false otherwise.</returns>
		public abstract bool DragRightPage(bool hint);

		/// <summary>
		/// Updates the current drag position.
		/// </summary>
		/// <param name="point">The screen space drag position.</param>
		public abstract void UpdateDragging(Vector2 point);

		/// <summary>
		/// Stops dragging the current page.
		/// </summary>
		public abstract void StopDragging();
	}
}
