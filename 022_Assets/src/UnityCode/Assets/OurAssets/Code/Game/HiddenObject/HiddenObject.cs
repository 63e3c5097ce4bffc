/*
 * A clickable UI object for a hidden-object game that moves through Hidden, Reveal, Fade and Found
 * states by playing or sampling its tween lists. A click reaches Find either through an invisible
 * overlay button created beside it or through its own Button, and Find adds a HiddenObjectReveal
 * component only while the object is Hidden. Reveal and Fade count their tweens, each tween's
 * finish callback lowers the count, and LateUpdate raises the matching event once the count
 * reaches zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Acronym.HiddenObjectGame
{
	[RequireComponent(typeof(Button))]
	[ExecuteInEditMode]
	public class HiddenObject : MonoBehaviour
	{ 
		public HiddenObjectId Id;
		public bool ColliderInFront = true;

		[Header("Reveal")]
		public List<TweenBase> RevealTweens;
		public Vector2 CountDisplayOffset;

		[Header("Fade")]
		[UnityEngine.Serialization.FormerlySerializedAs("FoundTweens")]
		public List<TweenBase> FadeTweens;

		//* Private
		HiddenObjectStatus __status;
		GameObject frontCollider;
		/// <summary>
		/// Null means nothing pending; with two reveal tweens the count goes 2, 1, 0, then
		/// LateUpdate fires OnRevealFinished once and sets it back to null.
		/// </summary>
		int? revealTweenCount;
		int? fadeTweenCount;

		//* Events
		public delegate void OnRevealFinishedDelegate(HiddenObject hidden);
		public delegate void OnFadeFinishedDelegate(HiddenObject hidden);
		public event OnRevealFinishedDelegate OnRevealFinished;
		public event OnFadeFinishedDelegate OnFadeFinished;

		/// <summary>
		/// Filled in Awake with the enabled tweens on this GameObject; they are replayed when
		/// Hidden and disabled in every other state.
		/// </summary>
		List<TweenBase> hiddenTweens = new List<TweenBase>();

		public HiddenObjectStatus Status
		{
			get { return __status; }
			set
			{
				// Assigning the current status again does nothing, so running tweens are not
				// restarted.
				if (value != Status)
				{
					__status = value;

					switch (Status)
					{
						case HiddenObjectStatus.Hidden:
						{
							FadeTweens.ForEach(ft => ft.enabled = false);
							RevealTweens.ForEach(rt => rt.Sample(0f));
							hiddenTweens.ForEach(ht => ht.PlayForward());
							break;
						}

						case HiddenObjectStatus.Reveal:
						{
							CleanUpFrontCollider();

							// With an empty RevealTweens the count stays 0, so OnRevealFinished
							// fires on the next LateUpdate.
							revealTweenCount = 0;
							hiddenTweens.ForEach(ht => ht.enabled = false);
							RevealTweens.ForEach(rt =>
							{
								revealTweenCount++;
								rt.SetFromToCurrentValue();
								rt.ResetAndPlay();
								rt.onFinishedEvent.AddListener(RevealTweenFinished);
							});
							break;
						}

						case HiddenObjectStatus.Fade:
						{
							CleanUpFrontCollider();

							fadeTweenCount = 0;
							hiddenTweens.ForEach(ht => ht.enabled = false);
							RevealTweens.ForEach(rt => rt.Sample(1f));
							// For any other FoundStyle, fadeTweenCount stays 0 and OnFadeFinished
							// fires on the next LateUpdate without any fade playing.
							if (HiddenObjectManager.Instance.FoundStyle == HiddenObjectFoundStyle.FadeAndDisappear)
							{
								FadeTweens.ForEach(ft =>
								{
									fadeTweenCount++;
									ft.PlayForward();
									ft.onFinishedEvent.AddListener(FadeTweenFinished);
								});
							}
							break;
						}

						// Found jumps straight to the end values and starts no counts, so neither
						// finish event fires.
						case HiddenObjectStatus.Found:
						{
							CleanUpFrontCollider();

							hiddenTweens.ForEach(ht => ht.enabled = false);
							RevealTweens.ForEach(rt => rt.Sample(1f));
							if (HiddenObjectManager.Instance.FoundStyle == HiddenObjectFoundStyle.FadeAndDisappear)
							{
								FadeTweens.ForEach(ft => ft.Sample(1f));
							}
							break;
						}
					}
				}
			}
		}

		public void Find()
		{
			if (Status == HiddenObjectStatus.Hidden)
			{
				gameObject.AddComponent<HiddenObjectReveal>();
			}
		}

		void Reset()
		{
			var b = GetComponent<Button>();
			b.transition = Selectable.Transition.None;
		}

		void Awake()
		{
			hiddenTweens.AddRange(GetComponents<TweenBase>().Where(tb => tb.enabled == true));

			if (ColliderInFront && Application.isPlaying)
			{
				// Play mode only, because the class also runs in edit mode; the overlay sits under
				// the same parent at the same local position and size, and its clear image keeps
				// it invisible while still catching clicks.
				frontCollider = new GameObject(string.Format("{0} (Button)", name), new System.Type[] { typeof(RectTransform), typeof(CanvasRenderer), typeof(Image), typeof(Button) });
				frontCollider.transform.SetParent(transform.parent, false);
				var thisRt = transform as RectTransform;
				var frontRt = frontCollider.transform as RectTransform;
				frontRt.localPosition = thisRt.localPosition;
				frontRt.sizeDelta = thisRt.sizeDelta;
				var image = frontCollider.GetComponent<Image>();
				image.color = Color.clear;
				var button = frontCollider.GetComponent<Button>();
				button.transition = Selectable.Transition.None;
				button.onClick.AddListener(Find);
			}
			else if (!ColliderInFront)
			{
				// Add button so we can be clicked
				var button = this.GetOrAddComponent<Button>();
				button.onClick.AddListener(Find);
			}
		}

		void Start()
		{
			if (Application.isPlaying) HiddenObjectManager.Instance.ObjectAppears(this);
		}

		void LateUpdate()
		{
			if (revealTweenCount != null && revealTweenCount <= 0)
			{
				revealTweenCount = null;
				if (OnRevealFinished != null) OnRevealFinished(this);
			}

			if (fadeTweenCount != null && fadeTweenCount <= 0)
			{
				fadeTweenCount = null;
				if (OnFadeFinished != null) OnFadeFinished(this);
			}
		}

		void RevealTweenFinished()
		{
			revealTweenCount--;
		}

		void FadeTweenFinished()
		{
			fadeTweenCount--;
		}

		void CleanUpFrontCollider()
		{
			if (frontCollider != null)
			{
				// Every state except Hidden removes the overlay, so later clicks no longer reach
				// Find.
				Destroy(frontCollider);
				frontCollider = null;
			}
		}
	}
}
