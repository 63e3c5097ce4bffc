/*
 * Turns input events from the interaction components on the same GameObject into resource sounds.
 * Awake finds any Draggable, Droppable, Pressable, Drawable and Traceable and subscribes this
 * component to each one found; OnDestroy unsubscribes from those same cached references, so the
 * two must stay paired. Each event callback hands its serialized rules to PlaySound, which drops
 * empty rules and forwards the rest to the shared InputResourceAudioCommunicator. GetRulesFor
 * exposes the same event-to-rules mapping by event type for other code in the assembly.
 */
using ResourceManager.Internal;
using ResourceManager.Rules;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule.ResourceManager
{
    [AddComponentMenu("SolvoVex/Input/Input Sounds")]
    /// <summary>
    /// Plays resource sounds defined as resource filter rules.
    /// The InputSounds component needs to be present on a GameObject with an InputComponent (such as a Draggable or Pressable).
    /// </summary>
    public class InputSounds : MonoBehaviour, 
        IDragEventsSubscriber,
        IDroppedOnEventsSubscriber,
        IPointerEventsSubscriber,
        IDrawEventsSubscriber,
        ITraceEventsSubscriber
    {
        /// <summary>
        /// Passed unchanged as the playExclusively argument of every PlayResourceSound call from
        /// this component, so one setting covers all of its events.
        /// </summary>
        [SerializeField]
        private bool playSoundsExclusively = true;

        /// <summary>
        /// Every sound from this component goes to this channel name, and the communicator's
        /// PlayResourceSound expects AudioMaster to have a channel set up under it.
        /// </summary>
        private const string MixerChannel = "Effect";

        /// <summary>
        /// Cached in Awake and null when the GameObject lacks that component; kept so OnDestroy
        /// unsubscribes from exactly what Awake subscribed to.
        /// </summary>
        private Draggable draggable;
        private Droppable droppable;
        private Pressable pressable;
        private Drawable drawable;
        private Traceable traceable;

        /// <summary>
        /// Each rules field below serves one event; leaving it null or with an empty Rules array
        /// silences that event, because PlaySound returns early.
        /// </summary>
        [SerializeField]
        private ResourceFilterRules beginDragSoundRules;

        [SerializeField]
        private ResourceFilterRules dragSoundRules;

        [SerializeField]
        private ResourceFilterRules endDragSoundRules;

        /// <summary>
        /// These two hover fields are shared: both the drag and the drop subscriber callbacks for
        /// hover enter and exit play them.
        /// </summary>
        [SerializeField]
        private ResourceFilterRules hoverEnterSoundRules;

        [SerializeField]
        private ResourceFilterRules hoverExitSoundRules;

        [SerializeField]
        private ResourceFilterRules droppedOnSoundRules;

        [SerializeField]
        private ResourceFilterRules liftedFromSoundRules;

        [SerializeField]
        private ResourceFilterRules pointerEnterSoundRules;

        [SerializeField]
        private ResourceFilterRules pointerExitSoundRules;

        [SerializeField]
        private ResourceFilterRules pointerDownSoundRules;

        [SerializeField]
        private ResourceFilterRules pointerUpSoundRules;

        [SerializeField]
        private ResourceFilterRules pointerClickSoundRules;

        [SerializeField]
        private ResourceFilterRules beginDrawSoundRules;

        [SerializeField]
        private ResourceFilterRules drawSoundRules;

        [SerializeField]
        private ResourceFilterRules endDrawSoundRules;

        [SerializeField]
        private ResourceFilterRules tracePointHitSoundRules;

        [SerializeField]
        private ResourceFilterRules traceSuccessSoundRules;

        [SerializeField]
        private ResourceFilterRules traceGroupDoneSoundRules;

        [SerializeField]
        private ResourceFilterRules tracePointIsTraceableSoundRules;

        [SerializeField]
        private ResourceFilterRules traceFailSoundRules;

        [SerializeField]
        private ResourceFilterRules traceEndSoundRules;

        /// <summary>
        /// Returns the same field that the matching callback plays, so it must be kept in step with
        /// the handlers below when an event's rules change.
        /// </summary>
        internal ResourceFilterRules GetRulesFor(InputEventType inputType)
        {
            switch(inputType)
            {
                case InputEventType.BeginDrag:
                    return beginDragSoundRules;
                case InputEventType.Drag:
                    return dragSoundRules;
                case InputEventType.EndDrag:
                    return endDragSoundRules;
                case InputEventType.HoverEnter:
                    return hoverEnterSoundRules;
                case InputEventType.HoverExit:
                    return hoverExitSoundRules;
                // Drop and Lift map to the dropped-on and lifted-from rules, matching OnDroppedOn
                // and OnLiftedFrom.
                case InputEventType.Drop:
                    return droppedOnSoundRules;
                case InputEventType.Lift:
                    return liftedFromSoundRules;
                case InputEventType.PointerEnter:
                    return pointerEnterSoundRules;
                case InputEventType.PointerExit:
                    return pointerExitSoundRules;
                case InputEventType.PointerDown:
                    return pointerDownSoundRules;
                case InputEventType.PointerUp:
                    return pointerUpSoundRules;
                case InputEventType.PointerClick:
                    return pointerClickSoundRules;
                case InputEventType.BeginDraw:
                    return beginDrawSoundRules;
                case InputEventType.Draw:
                    return drawSoundRules;
                case InputEventType.EndDraw:
                    return endDrawSoundRules;
                case InputEventType.TracePointHit:
                    return tracePointHitSoundRules;
                case InputEventType.TraceSuccess:
                    return traceSuccessSoundRules;
                case InputEventType.TraceGroupDone:
                    return traceGroupDoneSoundRules;
                case InputEventType.TracePointIsTraceable:
                    return tracePointIsTraceableSoundRules;
                case InputEventType.TraceFail:
                    return traceFailSoundRules;
                case InputEventType.TraceEnd:
                    return traceEndSoundRules;
                // Any event type without a case yields null, which PlaySound treats as silence.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Guards against a null rules object, a null Rules array and a zero-length array before
        /// touching the communicator, so unset fields never create it.
        /// </summary>
        private void PlaySound(ResourceFilterRules soundRules)
        {
            if (soundRules == null || soundRules.Rules == null ||soundRules.Rules.Length == 0)
            {
                return;
            }

            // Always sends no looping and zero fade; GetAudioCommunicator creates the hidden
            // communicator GameObject on first use, and the call itself re-registers the
            // communicator on its channel if needed.
            InputResourceAudioCommunicator.GetAudioCommunicator().PlayResourceSound(soundRules, MixerChannel, false, 0f, playSoundsExclusively);
        }

        void Awake()
        {
            // Looks only on this GameObject, not on parents or children, so the input component
            // must sit beside this one.
            draggable = gameObject.GetComponent<Draggable>();
            droppable = gameObject.GetComponent<Droppable>();
            pressable = gameObject.GetComponent<Pressable>();
            drawable = gameObject.GetComponent<Drawable>();
            traceable = gameObject.GetComponent<Traceable>();

            // Only a warning: the component stays alive but subscribes to nothing, so none of its
            // sounds play.
            if (draggable == null && droppable == null && pressable == null && drawable == null && traceable == null)
            {
                Debug.LogWarningFormat(gameObject, "An InputSounds component hasn't found any input components to play sounds for.");
            }

            // The same instance subscribes to every component found; with several present, each
            // routes its own events to the matching callbacks here.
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

        void OnDestroy()
        {
			// Unity's overloaded null check is false for an already destroyed component, so
			// unsubscribing is skipped in that case; clearing the fields makes a repeated call do
			// nothing.
			if(draggable != null)
			{
				draggable.Unsubscribe (this);
				draggable = null;
			}

			if(droppable != null)
			{
				droppable.Unsubscribe (this);
				droppable = null;
			}

			if(pressable != null)
			{
				pressable.Unsubscribe (this);
				pressable = null;
			}

			if(drawable != null)
			{
				drawable.Unsubscribe (this);
				drawable = null;
			}

			if(traceable != null)
			{
				traceable.Unsubscribe (this);
				traceable = null;
			}
        }

        #region Draggable


        /// <summary>
        /// Event arguments are ignored here and in every callback below; only which callback fires
        /// selects the rules to play.
        /// </summary>
        void IDragEventsSubscriber.OnBeginDrag(GameObject draggedObject, PointerEventData eventData)
        {
            PlaySound(beginDragSoundRules);
        }

        void IDragEventsSubscriber.OnDrag(GameObject draggedObject, PointerEventData eventData)
        {
            PlaySound(dragSoundRules);
        }

        /// <summary>
        /// Plays the same end-drag rules whether or not droppedOnObject is set.
        /// </summary>
        void IDragEventsSubscriber.OnEndDrag(GameObject draggedObject, GameObject droppedOnObject, PointerEventData eventData)
        {
            PlaySound(endDragSoundRules);
        }

        void IDragEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
        {
            PlaySound(hoverEnterSoundRules);
        }

        void IDragEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
        {
            PlaySound(hoverExitSoundRules);
        }

        #endregion

        #region Droppable

        void IDroppedOnEventsSubscriber.OnDroppedOn(GameObject dropped, GameObject droppedOn)
        {
            PlaySound(droppedOnSoundRules);
        }

        void IDroppedOnEventsSubscriber.OnLiftedFrom(GameObject lifted, GameObject liftedFrom)
        {
            PlaySound(liftedFromSoundRules);
        }

        /// <summary>
        /// Plays the same hover rules as the drag subscriber's hover callbacks, so both paths sound
        /// alike.
        /// </summary>
        void IDroppedOnEventsSubscriber.OnHoverEnter(GameObject hovering, GameObject hoveredOver)
        {
            PlaySound(hoverEnterSoundRules);
        }

        void IDroppedOnEventsSubscriber.OnHoverExit(GameObject hovering, GameObject hoveredOver)
        {
            PlaySound(hoverExitSoundRules);
        }

        #endregion

        #region Pressable

        /// <summary>
        /// The pointer callbacks serve the Pressable subscription; each plays its own field with no
        /// check on the pointer data.
        /// </summary>
        void IPointerEventsSubscriber.OnPointerEnter(GameObject objectOnPointer, PointerEventData eventData)
        {
            PlaySound(pointerEnterSoundRules);
        }

        void IPointerEventsSubscriber.OnPointerExit(GameObject objectOnPointer, PointerEventData eventData)
        {
            PlaySound(pointerExitSoundRules);
        }

        void IPointerEventsSubscriber.OnPointerDown(GameObject objectOnPointer, PointerEventData eventData)
        {
            PlaySound(pointerDownSoundRules);
        }

        void IPointerEventsSubscriber.OnPointerUp(GameObject objectOnPointer, PointerEventData eventData)
        {
            PlaySound(pointerUpSoundRules);
        }

        void IPointerEventsSubscriber.OnPointerClick(GameObject objectOnPointer, PointerEventData eventData)
        {
            PlaySound(pointerClickSoundRules);
        }

        #endregion

        #region Drawable

        void IDrawEventsSubscriber.OnBeginDraw(GameObject drawnOnObject, PointerEventData eventData)
        {
            PlaySound(beginDrawSoundRules);
        }

        void IDrawEventsSubscriber.OnDraw(GameObject drawnOnObject, PointerEventData eventData)
        {
            // Plays once per OnDraw call, so drawSoundRules sound each time the Drawable reports a
            // draw.
            PlaySound(drawSoundRules);
        }

        void IDrawEventsSubscriber.OnEndDraw(GameObject drawnOnObject, PointerEventData eventData)
        {
            PlaySound(endDrawSoundRules);
        }

        #endregion

        #region Traceable

        void ITraceEventsSubscriber.OnTracePointHit(GameObject tracedOnObject, GameObject tracePoint, GameObject nextExpectedTracePoint)
        {
            PlaySound(tracePointHitSoundRules);
        }

        void ITraceEventsSubscriber.OnSuccess(GameObject tracedOnObject)
        {
            PlaySound(traceSuccessSoundRules);
        }

        void ITraceEventsSubscriber.OnTraceGroupDone(GameObject tracedOnObject, GameObject traceGroup)
        {
            PlaySound(traceGroupDoneSoundRules);
        }

        void ITraceEventsSubscriber.OnTracePointIsTraceable(GameObject tracePoint, bool traceable)
        {
            // Plays whether the traceable flag is true or false.
            PlaySound(tracePointIsTraceableSoundRules);
        }

        void ITraceEventsSubscriber.OnFail(GameObject tracedOnObject)
        {
            PlaySound(traceFailSoundRules);
        }

        void ITraceEventsSubscriber.OnTraceEnd(GameObject tracedOnObject, Traceable.TraceEndEventCause cause)
        {
            // Plays for every end cause; the cause argument does not select different rules.
            PlaySound(traceEndSoundRules);
        }

        #endregion
    }
}
