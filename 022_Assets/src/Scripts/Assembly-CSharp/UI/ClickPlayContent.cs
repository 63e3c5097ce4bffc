/*
 * Turns a press on this object's collider into a content playback request. OnMouseDown starts a
 * press unless a swipe is already running. Update cancels the press once the shared SwipeInput
 * moves past swipeCancelInputSize on either axis, and OnMouseExit cancels it too. Only a release
 * that still holds the press plays the click clip and requests contentID. The animator's "size_up"
 * flag follows the press.
 */
using LibraryContent;
using UnityEngine;

namespace ApplicationUI
{
	public class ClickPlayContent : MonoBehaviour
	{
		private void Awake()
		{
			this.audioSource = base.GetComponent<AudioSource>();
			if (this.contentID == 0)
			{
				Debug.LogWarningFormat(this, "A button with a content ID set to 0: {0}", new object[]
				{
					base.name
				});
			}
		}

		private void OnMouseUp()
		{
			if (!this.mouseDownState)
			{
				return;
			}
			if (this.audioSource != null && !this.audioSource.isPlaying)
			{
				this.audioSource.clip = this.clickAudio;
				this.audioSource.Play();
			}
			if (this.clickableAnimator != null)
			{
				this.clickableAnimator.SetBool("size_up", false);
			}
			ContentPlaybackRequest.IssueContentPlaybackRequest(this.contentID, true);
			this.mouseDownState = false;
		}

		private void OnMouseExit()
		{
			this.mouseDownState = false;
			if (this.clickableAnimator != null)
			{
				this.clickableAnimator.SetBool("size_up", false);
			}
		}

		private void OnMouseDown()
		{
			if (this.swipeInput.IsSwiping)
			{
				return;
			}
			if (this.clickableAnimator != null)
			{
				this.clickableAnimator.SetBool("size_up", true);
			}
			this.mouseDownState = true;
		}

		private void Update()
		{
			if (!this.mouseDownState)
			{
				return;
			}
			// SwipeX and SwipeY are screen fractions times the swipe scale, so with scale 1 a
			// limit of 1 needs a drag across a full screen width or height.
			if (this.swipeInput.IsSwiping && (Mathf.Abs(this.swipeInput.SwipeX) >= this.swipeCancelInputSize || Mathf.Abs(this.swipeInput.SwipeY) >= this.swipeCancelInputSize))
			{
				this.mouseDownState = false;
				if (this.clickableAnimator != null)
				{
					this.clickableAnimator.SetBool("size_up", false);
				}
			}
		}

		[SerializeField]
		private int contentID;

		[SerializeField]
		private Animator clickableAnimator;

		[SerializeField]
		private AudioClip clickAudio;

		[SerializeField]
		private SwipeInput swipeInput;

		private AudioSource audioSource;

		private bool mouseDownState;

		[SerializeField]
		private float swipeCancelInputSize = 1f;
	}
}
