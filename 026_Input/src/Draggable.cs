/*
 * Lets pointer input move a scene object by projecting each pointer position onto a plane through
 * the object and moving the object, a spring joint or a rigid body velocity toward that point. A
 * pointer down records the start pose and picks one of three physics modes from the presence of a
 * Rigidbody and usePhysics. It then builds the plane and grab offset and can start a lerp that
 * shifts the plane along its normal. Each drag event moves the target, raycasts from the object to
 * find Droppable components underneath and reports hover enter and exit changes. Pointer up either
 * ends the drag at once or lets Update lerp the plane back first, then restores physics and sends
 * drop and end events. A static registry shared by all instances tracks which draggables are held
 * at the same time, and an instance's position in it sets its separation in absolute shift mode.
 */
using System.Collections.Generic;
using InputModule.Helpers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace InputModule
{
    /// <summary>
    /// Enables the user to drag the object this script is attached to by using pointer input.
    /// </summary>
    [AddComponentMenu("SolvoVex/Input/Draggable")]
    [DisallowMultipleComponent]
    public class Draggable : InputComponent, IBeginDragHandler, IDragHandler, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Selects the drag plane and which coordinates follow the pointer. The three axis modes
        /// reuse the world plane built for XY or XZ and copy only one coordinate of the pointer
        /// point, while the plane modes copy all three.
        /// </summary>
        public enum DragDirection
        {
            MainCameraXYPlane,
            WorldXYPlane,
            WorldXZPlane,
            WorldXAxis,
            WorldYAxis,
            WorldZAxis
        }

        /// <summary>
        /// Picked in PreparePhysics on each pointer down: NoPhysics without a Rigidbody,
        /// JointPhysics with one when usePhysics is set, CollisionOnly otherwise. EndDrag restores
        /// only the settings that the current mode changed.
        /// </summary>
        private enum DragMode
        {
            NoPhysics,
            JointPhysics,
            CollisionOnly
        }

        /// <summary>
        /// Controls the shift animation: Relative moves the drag plane along its normal by
        /// dragShift, Absolute moves it through absoluteDragShiftPosition plus a per-instance
        /// separation, and None leaves the plane where the drag started.
        /// </summary>
        internal enum DragShiftMode
        {
            None,
            Relative,
            Absolute
        }

        [SerializeField]
        private DragDirection dragDirection;

        [SerializeField]
        private DragShiftMode dragShiftMode;

        /// <summary>
        /// Distance along the plane normal between draggables held at the same time in Absolute
        /// mode, multiplied by each one's index in the shared registry.
        /// </summary>
        [SerializeField]
        private float multitouchSeparation;

        private Plane currentDragPlane;
        /// <summary>
        /// Screen-space depth of the object at pointer down, reused as the z value of every pointer
        /// ray for the rest of the drag.
        /// </summary>
        private float screenDepth;
        /// <summary>
        /// Latest pointer event received, replayed by Update during shift animations, by Drop and
        /// by the raycast helpers when no new event arrives.
        /// </summary>
        private PointerEventData lastEventData;
        /// <summary>
        /// Id of the pointer that started the drag; OnDrag and OnPointerUp ignore events from other
        /// pointers.
        /// </summary>
        private int pointerId;
        private DragMode currentDragMode;
        /// <summary>
        /// Point where the latest pointer ray hit the drag plane; Update reads it in CollisionOnly
        /// mode to steer the body's velocity.
        /// </summary>
        private Vector3 currentPointerDragPoint;
        /// <summary>
        /// Rigidbody settings saved in PreparePhysics before they are overwritten, and written back
        /// in EndDrag.
        /// </summary>
        private RigidbodyConstraints originalConstraints;
        private bool originalUseGravity;
        private CollisionDetectionMode originalCollisionDetectionMode;
        private float originalDrag;
        private float originalAngularDrag;
        private Rigidbody rigidBody;
        /// <summary>
        /// Hidden attachment object that pulls the body in JointPhysics mode; null whenever no
        /// joint exists.
        /// </summary>
        private Transform jointTransform;

        [SerializeField]
        private float dragShift;

        /// <summary>
        /// At most one of these is true at a time; both false means no shift lerp is running in
        /// Update.
        /// </summary>
        private bool shiftOngoing;
        private bool shiftBackOngoing;
        /// <summary>
        /// Lerp parameter advanced in Update; the shift finishes once it passes 1.
        /// </summary>
        private float currentTimeOfShift;
        /// <summary>
        /// Position at pointer down that the shift-back animation returns the plane to.
        /// </summary>
        private Vector3 originalPlanePosition;
        /// <summary>
        /// Plane target for the forward shift, computed once per shift and kept if a shift is
        /// restarted while still running.
        /// </summary>
        private Vector3 originalShiftPlanePosition;
        private Vector3 positionToLerpFrom;
        private Vector3 positionToLerpTo;

        /// <summary>
        /// When set, every enabled Droppable found by the raycasts counts; otherwise only the
        /// nearest 3D hit and the nearest 2D hit are considered.
        /// </summary>
        [SerializeField]
        private bool raycastAllOnDrop;

        /// <summary>
        /// When set, dragOffset is recomputed at each pointer down so the object keeps its grab
        /// point under the pointer; when cleared, the serialized dragOffset is used unchanged.
        /// </summary>
        [SerializeField]
        private bool useDefaultDragOffset = true;

        [SerializeField]
        private Vector3 dragOffset = Vector3.zero;

        [SerializeField]
        private Vector3 absoluteDragShiftPosition = Vector3.zero;

        [SerializeField]
        private bool performShiftBack = true;

        /// <summary>
        /// Droppables currently reported as hovered; NotifyObjectsBelowOnHover compares fresh
        /// raycast results against this set.
        /// </summary>
        private List<Droppable> hoveredOverObjects = new List<Droppable>();

        [SerializeField]
        private bool constrainRotation = true;

        [SerializeField]
        private bool usePhysics = true;

        /// <summary>
        /// Fixed tuning values not exposed in the inspector. The drag values replace the body's own
        /// during JointPhysics, spring and damper configure the joint, and dragVelocity scales the
        /// CollisionOnly steering velocity.
        /// </summary>
        private float rigidBodyDrag = 10f;
        private float rigidBodyAngularDrag = 5f;
        private float jointSpring = 100f;
        private float jointDamper = 1f;
        private float dragVelocity = 25f;

        private List<IDragEventsSubscriber> subscriberList = new List<IDragEventsSubscriber>();

        /// <summary>
        /// Lerp rate per second; at 10 a shift reaches t = 1 after about 0.1 s, for example seven
        /// frames of 0.016 s give t = 1.12.
        /// </summary>
        private float lerpSpeed = 10f;
        /// <summary>
        /// Reused hit buffers, so each raycast in GetObjectsBelow considers at most ten hits per
        /// physics system.
        /// </summary>
        private RaycastHit[] objectBelowHits = new RaycastHit[10];
        private RaycastHit2D[] objectBelow2DHits = new RaycastHit2D[10];

        /// <summary>
        /// Static, so it is shared by every Draggable. An instance joins on pointer down and leaves
        /// on pointer up or destruction, and its index drives the Absolute shift separation.
        /// </summary>
        private static ConcurrentInputObjects concurrentDraggables = new ConcurrentInputObjects();

        /// <summary>
        /// Used to check whether or not the Draggable is in the process of dragging.
        /// </summary>
        public bool IsDragging
        {
            // Set true at the end of OnPointerDown and false in OnPointerUp, even before a
            // shift-back animation has finished.
            get; set;
        }

        /// <summary>
        /// The position this Draggable had when the latest drag started.
        /// </summary>
        public Vector3 LatestDragStartPosition { get; private set; }

        /// <summary>
        /// The local rotation this Draggable had when the latest drag started.
        /// </summary>
        public Quaternion LatestDragStartRotation { get; private set; }

        /// <summary>
        /// Target point for Absolute shift mode. Only its component along the drag plane normal
        /// matters, because it is used as a point on a plane with a fixed normal; with normal up,
        /// (3,2,5) gives the plane y = 2.
        /// </summary>
        internal Vector3 AbsoluteDragShiftPosition
        {
            get { return absoluteDragShiftPosition; }
            set { absoluteDragShiftPosition = value; }
        }
        
        /// <summary>
        /// The way this Draggable is draggable on.
        /// </summary>
        public DragDirection ConfiguredDragDirection { get { return dragDirection; } }

        /// <summary>
        /// The UnityEngine.Plane that this Draggable can be dragged on.
        /// </summary>
        public Plane CurrentDragPlane { get { return currentDragPlane; } }

        public Vector3 DragOffset
        {
            get { return dragOffset; }
            internal set { dragOffset = value; }
        }

        /// <summary>
        /// Function for beginning dragging this object. 
        /// Uses collision check at the current position if usePhysics is unchecked. Otherwise, adds a spring effect to the object (if a RigidBody exists).
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // A second pointer landing while a drag is active does not restart the drag; only
            // lastEventData is updated.
            if (!IsDragging)
            {
                pointerId = eventData.pointerId;
                // Joining the registry before StartShiftAnimation lets Absolute mode read this
                // instance's index.
                concurrentDraggables.Add(this);
                LatestDragStartPosition = transform.position;
                LatestDragStartRotation = transform.localRotation;
                // Physics must be prepared before PrepareDrag, which reads currentDragMode to
                // decide whether to attach a joint.
                PreparePhysics();
                PrepareDrag(eventData);
                NotifyObjectsBelowOnLift(eventData);
                if (dragShiftMode != DragShiftMode.None)
                {
                    StartShiftAnimation();
                }
                // Moves the target at once, so the object follows the pointer before the first
                // drag event arrives.
                Drag(eventData);
                IsDragging = true;
            }

            lastEventData = eventData;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Ensure that no pressable object will trigger its pressable action
            HinderClickEvent();
            // Unlike OnDrag, this fires without checking pointerId or IsDragging.
            DragEventManager.OnBeginDrag(gameObject, eventData);
            for (int i = 0; i < subscriberList.Count; ++i)
            {
                subscriberList[i].OnBeginDrag(gameObject, eventData);
            }
        }

        /// <summary>
        /// Function for calculating the position where this object should be after it has been dragged.
        /// </summary>
        /// <param name="eventData">The eventData given when dragging started</param>
        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.pointerId == pointerId && IsDragging)
            {
                Drag(eventData);
                NotifyObjectsBelowOnHover(eventData);
                DragEventManager.OnDrag(gameObject, eventData);
                for (int i = 0; i < subscriberList.Count; ++i)
                {
                    subscriberList[i].OnDrag(gameObject, eventData);
                }
                lastEventData = eventData;
            }
        }

        /// <summary>
        /// Function for ending dragging this object.
        /// Restores the original physics settings and removes the joint that manages the spring effect.
        /// </summary>
        /// <param name="eventData">The eventData given when dragging started</param>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.pointerId == pointerId && IsDragging)
            {
                // With shift-back enabled, EndDrag is deferred until Update has lerped the plane
                // back. IsDragging is still cleared now, so further drag events are ignored while
                // Update keeps replaying lastEventData.
                if (dragShiftMode != DragShiftMode.None && performShiftBack)
                {
                    StartShiftBackAnimation();
                }
                else
                {
                    EndDrag(eventData);
                }
                IsDragging = false;
                concurrentDraggables.Remove(this);
            }

            lastEventData = eventData;
        }

        /// <summary>
        /// Manages dragging for this Draggable.
        /// Although this Draggable object may already be dragging, it can also be dropped manually.
        /// </summary>
        /// <returns>A boolean depending on if the Drag could be ended.</returns>
        public bool Drop()
        {
            // Only drop if dragging ongoing
            if (IsDragging)
            {
                // Ends the drag by replaying the last received pointer event through the normal
                // release path, including any shift-back animation.
                OnPointerUp(lastEventData);
                return true;
            }

            return false;
        }

        public bool Subscribe(IDragEventsSubscriber subscriber)
        {
            // Rejects a subscriber already in the list and returns false, so each subscriber
            // receives each event once.
            if (!subscriberList.Contains(subscriber))
            {
                subscriberList.Add(subscriber);
                return true;
            }
            return false;
        }

        public bool Unsubscribe(IDragEventsSubscriber subscriber)
        {
            return subscriberList.Remove(subscriber);
        }

        /// <summary>
        /// Re-runs the hover comparison with the last pointer event without moving the object; does
        /// nothing outside a drag.
        /// </summary>
        public void UpdateRaycasts()
        {
            if (IsDragging)
            {
                NotifyObjectsBelowOnHover(lastEventData);
            }
        }

        /// <summary>
        /// Sends lift to whatever is under the current position, moves back to the start position,
        /// then sends hover and drop for what lies there. It is skipped until a pointer event has
        /// been received, and it changes neither IsDragging nor the physics settings.
        /// </summary>
        public void SnapToDragStartPosition()
        {
            if (lastEventData != null)
            {
                NotifyObjectsBelowOnLift(lastEventData);
                transform.position = LatestDragStartPosition;
                NotifyObjectsBelowOnHover(lastEventData);
                NotifyObjectsBelowOnDrop(lastEventData);
            }
        }

        protected override void Reset()
        {
            base.Reset();
            ValidatePhysicsRaycaster();
        }

        private void Update()
        {
            // CollisionOnly moves the body by velocity rather than by position. For example, a
            // destination 0.2 units away gives 0.2 * 25 = 5 units per second toward it.
            if (IsDragging && currentDragMode == DragMode.CollisionOnly)
            {
                Vector3 destination = GetDestinationDragPoint(transform.position, true);
                rigidBody.velocity = (destination - transform.position) * dragVelocity;
            }

            if (shiftOngoing || shiftBackOngoing)
            {
                currentTimeOfShift += lerpSpeed * Time.deltaTime;
                // Only the plane's distance along its normal changes, and Drag then reprojects the
                // last pointer position onto the moved plane. Vector3.Lerp clamps t, so the final
                // overshooting step lands exactly on the target.
                Plane shiftedPlane = new Plane(currentDragPlane.normal, Vector3.Lerp(positionToLerpFrom, positionToLerpTo, currentTimeOfShift));
                currentDragPlane = shiftedPlane;
                Drag(lastEventData);
                // A shift-back ends the drag only after the plane has returned; a forward shift
                // just stops and leaves the plane at its shifted position.
                if (currentTimeOfShift > 1f)
                {
                    if (shiftBackOngoing)
                    {
                        EndDrag(lastEventData);
                    }
                    currentTimeOfShift = 0f;
                    shiftOngoing = false;
                    shiftBackOngoing = false;
                }
            }
        }
        
        // Prepares the physics implementation for the begin of a drag
        private void PreparePhysics()
        {
            // Looked up on every pointer down, so adding or removing a Rigidbody between drags
            // changes the mode.
            rigidBody = gameObject.GetComponent<Rigidbody>();

            // Prepare physics
            if (rigidBody != null)
            {
                if (usePhysics)
                {
                    currentDragMode = DragMode.JointPhysics;
                    // Saved before being replaced, so EndDrag can restore the exact original
                    // values.
                    originalDrag = rigidBody.drag;
                    originalAngularDrag = rigidBody.angularDrag;
                    rigidBody.drag = rigidBodyDrag;
                    rigidBody.angularDrag = rigidBodyAngularDrag;
                }
                else
                {
                    currentDragMode = DragMode.CollisionOnly;
                    originalUseGravity = rigidBody.useGravity;
                    // Gravity is off so the velocity steering in Update is the only pull on the
                    // body; EndDrag restores the saved flag.
                    rigidBody.useGravity = false;
                }

                originalConstraints = rigidBody.constraints;
                originalCollisionDetectionMode = rigidBody.collisionDetectionMode;
                // Continuous dynamic detection is forced for the drag in both physics modes and
                // restored from the saved value in EndDrag.
                rigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;

                // CollisionOnly always freezes rotation, JointPhysics only when constrainRotation
                // is set. The bitwise OR keeps any constraints the body already had.
                if ((currentDragMode == DragMode.JointPhysics && constrainRotation) ||
                    currentDragMode == DragMode.CollisionOnly)
                {
                    // Don't let object rotate (more) once Drag has started
                    rigidBody.constraints |= RigidbodyConstraints.FreezeRotationX;
                    rigidBody.constraints |= RigidbodyConstraints.FreezeRotationY;
                    rigidBody.constraints |= RigidbodyConstraints.FreezeRotationZ;
                }
            }
            else
            {
                currentDragMode = DragMode.NoPhysics;
            }
        }

        // Sets up the drag plane, the drag offset and, if needed, the joint for the begin of a drag
        private void PrepareDrag(PointerEventData eventData)
        {
            // Each plane passes through the object's current position, and the axis modes share
            // the world plane of their matching plane mode. The default case builds a plane facing
            // along the main camera's forward direction.
            switch (dragDirection)
            {
                case DragDirection.WorldXYPlane:
                case DragDirection.WorldXAxis:
                case DragDirection.WorldYAxis:
                    currentDragPlane = new Plane(Vector3.forward, transform.position);
                    break;
                case DragDirection.WorldXZPlane:
                case DragDirection.WorldZAxis:
                    currentDragPlane = new Plane(Vector3.up, transform.position);
                    break;
                default:
                    currentDragPlane = new Plane(InputComponent.MainCamera.transform.forward, transform.position);
                    break;
            }

            screenDepth = InputComponent.MainCamera.WorldToScreenPoint(transform.position).z;
            Ray ray = InputComponent.MainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, screenDepth));
            float enter;
            // If the ray is parallel to the plane or points away from it, neither the offset nor
            // the joint is set for this drag.
            if (currentDragPlane.Raycast(ray, out enter))
            {
                Vector3 hitPoint = ray.GetPoint(enter);
                if (useDefaultDragOffset)
                {
                    // Example: with the object at (2,0,0) and the ray meeting the plane at
                    // (1.5,0,0), the offset becomes (0.5,0,0), so the object keeps its grab point
                    // relative to the pointer.
                    dragOffset = transform.position - hitPoint;
                }
                if (currentDragMode == DragMode.JointPhysics)
                {
                    // The joint is created at the pointer's hit point on the plane.
                    jointTransform = AttachJoint(hitPoint);
                }
            }
        }

        private void NotifyObjectsBelowOnLift(PointerEventData eventData)
        {
            // Each droppable under the object at pickup gets hover enter and then lift, and
            // subscribers see a hover enter for it.
            List<Droppable> objectsBelow = GetObjectsBelow();
            for (int i = 0; i < objectsBelow.Count; ++i)
            {
                objectsBelow[i].OnHoverEnter(gameObject, eventData);
                objectsBelow[i].OnLift(gameObject, eventData);
                OnHoverEnter(objectsBelow[i].gameObject);
            }
        }

        private void HinderClickEvent()
        {
            Pressable pressable = gameObject.GetComponent<Pressable>();
            if (pressable != null)
            {
                pressable.ShouldTriggerNextClick = false;
            }
        }

        private void StartShiftAnimation()
        {
            // Base positions are recorded only when no shift is running, so a restart keeps the
            // original plane position and target.
            if (!shiftOngoing)
            {
                originalPlanePosition = transform.position;
                if (dragShiftMode == DragShiftMode.Relative)
                {
                    // Example: with normal up and dragShift 0.5, an object at (1,0,2) gets a
                    // target plane through (1,0.5,2).
                    Vector3 shift = currentDragPlane.normal * dragShift;
                    originalShiftPlanePosition = transform.position + shift;
                }
                else
                {
                    int index = concurrentDraggables.IndexOf(this);
                    // Example: index 2 in the registry with multitouchSeparation 0.5 and normal up
                    // adds (0,1,0) to the absolute position. An instance missing from the registry
                    // gets no separation.
                    Vector3 separation = index != -1 ? currentDragPlane.normal * multitouchSeparation * index : Vector3.zero;
                    originalShiftPlanePosition = absoluteDragShiftPosition + separation;
                }
            }

            shiftBackOngoing = false;
            // The lerp always starts from the current position and cancels any shift-back in
            // progress.
            positionToLerpFrom = transform.position;
            positionToLerpTo = originalShiftPlanePosition;
            shiftOngoing = true;
            currentTimeOfShift = 0f;
        }
        
        private void Drag(PointerEventData eventData)
        {
            // When the ray misses the plane, nothing moves and currentPointerDragPoint keeps its
            // previous value.
            Ray ray = InputComponent.MainCamera.ScreenPointToRay(new Vector3(eventData.position.x, eventData.position.y, screenDepth));
            float enter;
            if (currentDragPlane.Raycast(ray, out enter))
            {
                currentPointerDragPoint = ray.GetPoint(enter);
                if (currentDragMode == DragMode.NoPhysics)
                {
                    // Without a Rigidbody the transform is set directly, offset included.
                    transform.position = GetDestinationDragPoint(transform.position, true);
                    return;
                }
                if (currentDragMode == DragMode.JointPhysics && jointTransform != null)
                {
                    // The joint follows the raw pointer point without the offset, since it was
                    // created at the grab point itself.
                    jointTransform.position = GetDestinationDragPoint(jointTransform.position, false);
                    return;
                }
                if (currentDragMode == DragMode.CollisionOnly)
                {
                    // Outside shifts, CollisionOnly movement comes from the velocity set in
                    // Update. During a shift the position is set directly so the object follows
                    // the moving plane.
                    if (shiftOngoing || shiftBackOngoing)
                    {
                        transform.position = GetDestinationDragPoint(transform.position, true);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the pointer point into the coordinates the drag direction allows and keeps the
        /// others from currentPosition. Example: WorldXAxis, current (3,1,0), pointer point (5,2,0)
        /// and offset (-0.5,0,0) give (4.5,1,0).
        /// </summary>
        private Vector3 GetDestinationDragPoint(Vector3 currentPosition, bool useOffset)
        {
            Vector3 destination = new Vector3(currentPosition.x, currentPosition.y, currentPosition.z);
            if (dragDirection == DragDirection.WorldXAxis)
            {
                destination.x = useOffset ? currentPointerDragPoint.x + dragOffset.x : currentPointerDragPoint.x;
            }
            else if (dragDirection == DragDirection.WorldYAxis)
            {
                destination.y = useOffset ? currentPointerDragPoint.y + dragOffset.y : currentPointerDragPoint.y;
            }
            else if (dragDirection == DragDirection.WorldZAxis)
            {
                destination.z = useOffset ? currentPointerDragPoint.z + dragOffset.z : currentPointerDragPoint.z;
            }
            else
            {
                destination = useOffset ? currentPointerDragPoint + dragOffset : currentPointerDragPoint;
            }
            return destination;
        }

        private void NotifyObjectsBelowOnHover(PointerEventData eventData)
        {
            List<Droppable> objectsBelow = GetObjectsBelow();
            // Snapshot of the previous set, so removals below do not disturb iteration. Example:
            // hovered {A,B} and now below {B,C}: C gets hover enter, A gets hover exit, and the
            // set becomes {B,C}.
            var copy = new List<Droppable>(hoveredOverObjects);
            for (int i = 0; i < objectsBelow.Count; ++i)
            {
                if (!hoveredOverObjects.Contains(objectsBelow[i]))
                {
                    hoveredOverObjects.Add(objectsBelow[i]);
                    objectsBelow[i].OnHoverEnter(gameObject, eventData);
                    OnHoverEnter(objectsBelow[i].gameObject);
                }
            }
            for (int i = 0; i < copy.Count; ++i)
            {
                if (!objectsBelow.Contains(copy[i]))
                {
                    // Exit is sent only if the removal succeeded, so a droppable that leaves is
                    // reported once.
                    if (hoveredOverObjects.Remove(copy[i])) {
                        copy[i].OnHoverExit(gameObject, eventData);
                        OnHoverExit(copy[i].gameObject);
                    }
                }
            }
        }

        private GameObject NotifyObjectsBelowOnDrop(PointerEventData eventData)
        {
            // Every droppable below gets hover exit and then drop. The returned target is the
            // first in the list, so in nearest-hit mode a 3D target wins over a 2D one; it is null
            // when nothing is below.
            List<Droppable> objectsBelow = GetObjectsBelow();
            for (int i = 0; i < objectsBelow.Count; ++i)
            {
                objectsBelow[i].OnHoverExit(gameObject, eventData);
                objectsBelow[i].OnDrop(gameObject, eventData);
                OnHoverExit(objectsBelow[i].gameObject);
            }

            if (objectsBelow.Count > 0)
            {
                return objectsBelow[0].gameObject;
            }
            else
            {
                return null;
            }
        }

        private void EndDrag(PointerEventData eventData)
        {
            // Restores only what PreparePhysics changed for the same mode; NoPhysics has nothing
            // to restore.
            if (currentDragMode == DragMode.JointPhysics)
            {
                if (jointTransform != null)
                {
                    Destroy(jointTransform.gameObject);
                    jointTransform = null;
                }
                rigidBody.constraints = originalConstraints;
                rigidBody.collisionDetectionMode = originalCollisionDetectionMode;
                rigidBody.drag = originalDrag;
                rigidBody.angularDrag = originalAngularDrag;
            }
            else if (currentDragMode == DragMode.CollisionOnly)
            {
                rigidBody.constraints = originalConstraints;
                rigidBody.useGravity = originalUseGravity;
                rigidBody.collisionDetectionMode = originalCollisionDetectionMode;
                // Clears the steering velocity so the body stops being driven toward the last
                // destination.
                rigidBody.velocity = Vector3.zero;
            }

            // Drop notifications run before the end-drag events, which receive the droppable found
            // here.
            GameObject hoveredOver = NotifyObjectsBelowOnDrop(eventData);
            // If we have a DragEventManager, pass on the OnEndDrag-event
            DragEventManager.OnEndDrag(gameObject, hoveredOver, eventData);
            for (int i = 0; i < subscriberList.Count; ++i)
            {
                subscriberList[i].OnEndDrag(gameObject, hoveredOver, eventData);
            }
        }

        private void StartShiftBackAnimation()
        {
            // Lerps from wherever the plane is now, so a release during a forward shift returns
            // from the partially shifted position.
            positionToLerpFrom = transform.position;
            positionToLerpTo = originalPlanePosition;
            currentTimeOfShift = 0f;
            shiftOngoing = false;
            shiftBackOngoing = true;
        }

        // Creates a hidden kinematic attachment point that pulls the rigid body with a spring
        private Transform AttachJoint(Vector3 attachmentPosition)
        {
            // Hidden from the hierarchy and destroyed in EndDrag. The kinematic Rigidbody lets the
            // attachment point be moved by position while it anchors the spring.
            GameObject attachmentPoint = new GameObject("Attachment Point");
            attachmentPoint.hideFlags = HideFlags.HideInHierarchy;
            attachmentPoint.transform.position = attachmentPosition;
            attachmentPoint.AddComponent<Rigidbody>().isKinematic = true;
            SpringJoint joint = attachmentPoint.AddComponent<SpringJoint>();
            joint.anchor = Vector3.zero;
            joint.spring = jointSpring;
            joint.damper = jointDamper;
            // A zero maximum distance makes the spring act whenever the body is any distance from
            // the attachment point.
            joint.maxDistance = 0f;
            joint.connectedBody = rigidBody;
            return attachmentPoint.transform;
        }

        private List<Droppable> GetObjectsBelow()
        {
            // Raycasts from the object's current position, so callers move the object first when
            // they need results for a new place.
            Vector3 originalPosition = transform.position;

            List<Droppable> droppableObjects = new List<Droppable>(2);

            // Save layer, and move to special layer: when we check for objects below, we don't want to raycast into ourselves
            Transform[] layeredTransforms = GetComponentsInChildren<Transform>(true);
            // Layers of the object and of all its children, inactive ones included, are saved in
            // the order GetComponentsInChildren returns them and written back at the end.
            int[] originalLayers = new int[layeredTransforms.Length];
            for (int i = 0; i < layeredTransforms.Length; ++i)
            {
                originalLayers[i] = layeredTransforms[i].gameObject.layer;
            }
            PlaceObjectAndChildrenInLayer(transform, 2);

            Ray ray;
            switch (dragDirection)
            {
                case DragDirection.WorldXYPlane:
                case DragDirection.WorldXAxis:
                case DragDirection.WorldYAxis:
                    // Plane modes cast along a fixed world direction: +Z for the XY modes and
                    // downward for the XZ modes. The default mode casts from the camera through
                    // the object's screen position.
                    ray = new Ray(originalPosition, Vector3.forward);
                    break;
                case DragDirection.WorldXZPlane:
                case DragDirection.WorldZAxis:
                    ray = new Ray(originalPosition, -Vector3.up);
                    break;
                default:
                    Vector3 screenPosition = InputComponent.MainCamera.WorldToScreenPoint(originalPosition);
                    ray = InputComponent.MainCamera.ScreenPointToRay(new Vector3(screenPosition.x, screenPosition.y, 0f));
                    break;
            }

            // 3D colliders
            int hits = Physics.RaycastNonAlloc(ray, objectBelowHits);
            float closestDistance = float.MaxValue;
            GameObject potentialTarget = null;
            for (int i = 0; i < hits; ++i)
            {
                GameObject hitGameObject = objectBelowHits[i].transform.gameObject;
                // All-hits mode adds a Droppable for each hit. Nearest mode only tracks the
                // closest hit and looks up its Droppable after the loop.
                if (raycastAllOnDrop)
                {
                    Droppable d = hitGameObject.GetComponentInParentOrChildren<Droppable>();
                    if (d != null && d.enabled)
                    {
                        droppableObjects.Add(d);
                    }
                }
                else if (objectBelowHits[i].distance < closestDistance)
                {
                    closestDistance = objectBelowHits[i].distance;
                    potentialTarget = hitGameObject;
                }
            }

            if (!raycastAllOnDrop && potentialTarget != null)
            {
                Droppable d = potentialTarget.GetComponentInParentOrChildren<Droppable>();
                if (d != null && d.enabled)
                {
                    droppableObjects.Add(d);
                }
            }

            // The shared buffer is reset after each use so its entries do not carry over to the
            // next call.
            for (int i = 0; i < objectBelowHits.Length; ++i)
            {
                objectBelowHits[i] = default(RaycastHit);
            }

            // 2D colliders
            hits = Physics2D.GetRayIntersectionNonAlloc(ray, objectBelow2DHits);
            closestDistance = float.MaxValue;
            potentialTarget = null;
            for (int i = 0; i < hits; ++i)
            {
                GameObject hitGameObject = objectBelow2DHits[i].transform.gameObject;
                if (raycastAllOnDrop)
                {
                    Droppable d = hitGameObject.GetComponentInParentOrChildren<Droppable>();
                    if (d != null && d.enabled)
                    {
                        droppableObjects.Add(d);
                    }
                }
                else if (objectBelow2DHits[i].distance < closestDistance)
                {
                    closestDistance = objectBelow2DHits[i].distance;
                    potentialTarget = hitGameObject;
                }
            }

            if (!raycastAllOnDrop && potentialTarget != null)
            {
                Droppable d = potentialTarget.GetComponentInParentOrChildren<Droppable>();
                if (d != null && d.enabled)
                {
                    droppableObjects.Add(d);
                }
            }

            for (int i = 0; i < objectBelow2DHits.Length; ++i)
            {
                objectBelow2DHits[i] = default(RaycastHit2D);
            }

            // Layers are restored before returning, so later raycasts can hit the object again.
            for (int i = 0; i < layeredTransforms.Length; ++i)
            {
                layeredTransforms[i].gameObject.layer = originalLayers[i];
            }

            return droppableObjects;
        }

        /// <summary>
        /// Recursive walk over every child transform, active or not, matching the list saved in
        /// GetObjectsBelow.
        /// </summary>
        private void PlaceObjectAndChildrenInLayer(Transform transform, int layer)
        {
            transform.gameObject.layer = layer;
            foreach (Transform child in transform)
            {
                PlaceObjectAndChildrenInLayer(child, layer);
            }
        }

        // These two methods may seem unnecessary, but we leave open the possibility to change declaration of IDragEventsSubscriber without breaking interface.
        private void OnHoverEnter(GameObject hoveringOver)
        {
            // Forwards hover changes to subscribers only; DragEventManager is not told of hover
            // changes here.
            for (int i = 0; i < subscriberList.Count; ++i)
            {
                subscriberList[i].OnHoverEnter(gameObject, hoveringOver);
            }
        }

        private void OnHoverExit(GameObject hoveringOver)
        {
            for (int i = 0; i < subscriberList.Count; ++i)
            {
                subscriberList[i].OnHoverExit(gameObject, hoveringOver);
            }
        }
        
        /// <summary>
        /// Removes a destroyed instance from the static registry, even if it is destroyed in the
        /// middle of a drag.
        /// </summary>
        void OnDestroy()
        {
            concurrentDraggables.Remove(this);
        }
    }
}
