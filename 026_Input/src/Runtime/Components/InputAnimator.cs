/*
 * Plays Animator states in response to the input components found on the same game object. Awake
 * looks up the sibling Draggable, Droppable, Pressable, Drawable and Traceable components and
 * subscribes to each one present. Each callback then maps to one precomputed state hash and plays
 * it only if the Animator has that state. OnDestroy undoes the subscriptions, so the components
 * stop calling back into a destroyed animator.
 */
using UnityEngine;

namespace InputModule
{
	/// <summary>
	/// Animates the triggered Input Module components' animators.
	/// </summary>
	[DisallowMultipleComponent]
	[RequireComponent(typeof(Animator))]
	[AddComponentMenu("SolvoVex/Input/Input Animator")]
	public class InputAnimator : MonoBehaviour, IDragEventsSubscriber, IDroppedOnEventsSubscriber, IPointerEventsSubscriber,
		IDrawEventsSubscriber, ITraceEventsSubscriber
	{
		/// <summary>
		/// Every state is looked up and played on the Animator's base layer; states placed on other
		/// layers are never found by HasState.
		/// </summary>
		private const int AnimationLayer = 0;

		/// <summary>
		/// Hashes are computed once per type so each callback skips string hashing; the state in
		/// the controller must carry exactly the name hashed here.
		/// </summary>
		private static readonly int BeginDragAnimation = Animator.StringToHash("BeginDrag");
		private static readonly int DragAnimation = Animator.StringToHash("Drag");
		private static readonly int EndDragAnimation = Animator.StringToHash("EndDrag");
		private static readonly int HoverEnterAnimation = Animator.StringToHash("HoverEnter");
		private static readonly int HoverExitAnimation = Animator.StringToHash("HoverExit");

		private static readonly int DroppedOnAnimation = Animator.StringToHash("DroppedOn");
		private static readonly int LiftedFromAnimation = Animator.StringToHash("LiftedFrom");

		private static readonly int PointerEnterAnimation = Animator.StringToHash("PointerEnter");
		private static readonly int PointerExitAnimation = Animator.StringToHash("PointerExit");
		private static readonly int PointerDownAnimation = Animator.StringToHash("PointerDown");
		private static readonly int PointerUpAnimation = Animator.StringToHash("PointerUp");
		private static readonly int PointerClickAnimation = Animator.StringToHash("PointerClick");

		private static readonly int BeginDrawAnimation = Animator.StringToHash("BeginDraw");
		private static readonly int DrawAnimation = Animator.StringToHash("Draw");
		private static readonly int EndDrawAnimation = Animator.StringToHash("EndDraw");

		private static readonly int TracePointHitAnimation = Animator.StringToHash("TracePointHit");
		private static readonly int TraceSuccessAnimation = Animator.StringToHash("TraceSuccess");
		private static readonly int TraceGroupDoneAnimation = Animator.StringToHash("TraceGroupDone");
		private static readonly int TracePointIsTraceableAnimation = Animator.StringToHash("TracePointIsTraceableAnimation");
		private static readonly int TraceFailAnimation = Animator.StringToHash("TraceFail");
		private static readonly int TraceEndAnimation = Animator.StringToHash("TraceEnd");

		/// <summary>
		/// RequireComponent guarantees an Animator exists when Awake runs, so this is not null
		/// checked before use.
		/// </summary>
		private Animator inputAnimator;

		/// <summary>
		/// Cached so OnDestroy can unsubscribe from the same instances it subscribed to; each is
		/// null if the component is absent.
		/// </summary>
		private Draggable draggable;
		private Droppable droppable;
		private Pressable pressable;
		private Drawable drawable;
		private Traceable traceable;

		/// <summary>
		/// HasState makes missing states a silent no-op, so a controller only needs the states it
		/// wants to react to; e.g. with no "PointerClick" state, a click does nothing.
		/// </summary>
		private void PlayAnimation(int animationHash)
		{
			if (inputAnimator.HasState(AnimationLayer, animationHash))
			{
				inputAnimator.Play(animationHash, AnimationLayer);
			}
		}

		/// <summary>
		/// Subscribing in Awake happens before any Start, so events from the first interaction are
		/// not missed.
		/// </summary>
		private void Awake()
		{
			inputAnimator = gameObject.GetComponent<Animator>();

			draggable = gameObject.GetComponent<Draggable>();
			droppable = gameObject.GetComponent<Droppable>();
			pressable = gameObject.GetComponent<Pressable>();
			drawable = gameObject.GetComponent<Drawable>();
			traceable = gameObject.GetComponent<Traceable>();

			// Only a warning: the component stays active but receives no callbacks and plays
			// nothing.
			if (draggable == null && droppable == null && pressable == null && drawable == null && traceable == null)
			{
				Debug.LogWarningFormat(gameObject, "An InputAnimator component hasn't found any input components to animate.");
			}

			// Drawable and Droppable skip a subscriber already in their lists and return false, so
			// a repeated Subscribe does not double the callbacks from them.
			if (draggable != null)
			{
				draggable.Subscribe(this);
			}

			if (droppable != null)
			{
				droppable.Subscribe(this);
			}

			if (pressable != null)
			{
				pressable.Subscribe(this);
			}

			if (drawable != null)
			{
				drawable.Subscribe(this);
			}

			if (traceable != null)
			{
				traceable.Subscribe(this);
			}
		}

		/// <summary>
		/// Nulling each reference after unsubscribing prevents a second unsubscribe against a stale
		/// reference.
		/// </summary>
		private void OnDestroy()
		{
			if (draggable != null)
			{
				draggable.Unsubscribe(this);
				draggable = null;
			}

			if (droppable != null)
			{
				droppable.Unsubscribe(this);
				droppable = null;
			}

			if (pressable != null)
			{
				pressable.Unsubscribe(this);
				pressable = null;
			}

			if (drawable != null)
			{
				drawable.Unsubscribe(this);
				drawable = null;
			}

			if (traceable != null)
			{
				traceable.Unsubscribe(this);
				traceable = null;
			}
		}

		#region IDragEventsSubscriber
		/// <summary>
		/// Implemented explicitly because several subscriber interfaces declare members with the
		/// same name and signature, such as OnHoverEnter and OnHoverExit.
		/// </summary>
		void IDragEventsSubscriber.OnBeginDrag(GameObject draggedObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(BeginDragAnimation);
		}

		void IDragEventsSubscriber.OnDrag(GameObject draggedObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(DragAnimation);
		}

		void IDragEventsSubscriber.OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(EndDragAnimation);
		}

		/// <summary>
		/// Shares the HoverEnter state with the Droppable hover callback, so an object with both
		/// Draggable and Droppable plays the same state for either source.
		/// </summary>
		void IDragEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
		{
			PlayAnimation(HoverEnterAnimation);
		}

		void IDragEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
		{
			PlayAnimation(HoverExitAnimation);
		}
		#endregion

		#region IDroppedOnEventsSubscriber
		/// <summary>
		/// Droppable raises this from its Update, dequeuing at most one object per queue per frame,
		/// so this animation starts a frame or more after the drop itself.
		/// </summary>
		void IDroppedOnEventsSubscriber.OnDroppedOn(GameObject dropped, GameObject droppedOn)
		{
			PlayAnimation(DroppedOnAnimation);
		}

		void IDroppedOnEventsSubscriber.OnLiftedFrom(GameObject lifted, GameObject liftedFrom)
		{
			PlayAnimation(LiftedFromAnimation);
		}

		/// <summary>
		/// Same state as the drag hover, delivered through Droppable's per-frame queue rather than
		/// directly.
		/// </summary>
		void IDroppedOnEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
		{
			PlayAnimation(HoverEnterAnimation);
		}

		void IDroppedOnEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
		{
			PlayAnimation(HoverExitAnimation);
		}
		#endregion

		#region IPointerEventsSubscriber
		void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(PointerEnterAnimation);
		}

		void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(PointerExitAnimation);
		}

		void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(PointerDownAnimation);
		}

		void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(PointerUpAnimation);
		}

		void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(PointerClickAnimation);
		}
		#endregion

		#region IDrawEventsSubscriber
		/// <summary>
		/// Drawable calls this only when a stroke starts while it is not already drawing, so a
		/// second pointer down during a stroke plays nothing.
		/// </summary>
		void IDrawEventsSubscriber.OnBeginDraw(GameObject drawnOnObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(BeginDrawAnimation);
		}

		/// <summary>
		/// Drawable calls this on every accepted drag event, including drags where its raycast
		/// missed the surface and no point was added, so the Draw state can be replayed many times
		/// per stroke.
		/// </summary>
		void IDrawEventsSubscriber.OnDraw(GameObject drawnOnObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(DrawAnimation);
		}

		void IDrawEventsSubscriber.OnEndDraw(GameObject drawnOnObject, UnityEngine.EventSystems.PointerEventData eventData)
		{
			PlayAnimation(EndDrawAnimation);
		}
		#endregion

		#region ITraceEventsSubscriber
		/// <summary>
		/// The hit and next expected trace points are ignored; every hit plays the same state.
		/// </summary>
		void ITraceEventsSubscriber.OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
		{
			PlayAnimation(TracePointHitAnimation);
		}

		void ITraceEventsSubscriber.OnSuccess(GameObject tracedOnObject)
		{
			PlayAnimation(TraceSuccessAnimation);
		}

		void ITraceEventsSubscriber.OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup)
		{
			PlayAnimation(TraceGroupDoneAnimation);
		}

		void ITraceEventsSubscriber.OnTracePointIsTraceable(GameObject tracePoint, bool traceable)
		{
			PlayAnimation(TracePointIsTraceableAnimation);
		}

		void ITraceEventsSubscriber.OnFail(GameObject tracedOnObject)
		{
			PlayAnimation(TraceFailAnimation);
		}

		/// <summary>
		/// The end cause is ignored, so every kind of trace ending plays the same TraceEnd state.
		/// </summary>
		void ITraceEventsSubscriber.OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
		{
			PlayAnimation(TraceEndAnimation);
		}
		#endregion
	}
}
