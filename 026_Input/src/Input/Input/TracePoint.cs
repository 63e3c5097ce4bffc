namespace InputModule
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// Player input via a unified interface for keyboard, game controllers, mouse cursor, and touch.
    /// Works seamlessly with 2D/3D physics colliders and the Unity GUI system. Can trace your finger, throw objects around, pivot them...
    /// All supports automatic tweening of these interactions.
    /// <br/><br/>
    /// <b>[TracePoint] is a script that enables a trace point.</b>
    /// </summary>
    [UnityEngine.AddComponentMenu("SolvoVex/Input/Trace Point")]
    [UnityEngine.DisallowMultipleComponent]
    public class TracePoint : InputComponent, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        private bool isTraceable = true;
        private TraceGroup parent;
        private Traceable grandParent;

        /// <summary>
        /// If a trace point is traceable, it is a valid target for tracing. When disabled, the trace point will completely block all forms of tracing.
        /// </summary>
        public bool IsTraceable
        {
            get
            {
                return this.isTraceable;
            }

            set
            {
                this.isTraceable = value;

                if (this.grandParent != null)
                {
                    this.grandParent.OnTracePointIsTraceable(this, value);
                }
            }
        }

        public int IndexInTraceGroup
        {
            get
            {
                if (this.parent != null)
                {
                    return this.parent.IndexOfChild(this);
                }

                return -1;
            }
        }

        /// <inheritdoc/>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (this.grandParent != null)
            {
                // If you are already tracing, you cannot set the pointer id to that of another pointer when performing dot to dot tracing.
                if (!grandParent.IsTracing || grandParent.PointerId.Equals(eventData.pointerId))
                {
                    this.Refresh();

                    if (this.parent != null && eventData.dragging)
                    {
                        this.parent.OnTracePointHit(this, eventData);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void OnPointerDown(PointerEventData eventData)
        {
            if (this.grandParent != null)
            {
                // If you are already tracing, you cannot set the pointer id to that of another pointer when performing dot to dot tracing.
                if (!grandParent.IsTracing || grandParent.PointerId.Equals(eventData.pointerId))
                {
                    this.Refresh();

                    this.grandParent.OnPointerDown(eventData);

                    if (this.parent != null)
                    {
                        this.parent.OnTracePointHit(this, eventData);
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (this.grandParent != null)
            {
                this.grandParent.OnPointerUp(eventData);
            }
        }

        /// <inheritdoc/>
        public void OnDrag(PointerEventData eventData)
        {
            if (this.grandParent != null)
            {
                this.grandParent.OnDrag(eventData);
            }
        }

        public void Refresh()
        {
            if (this.parent == null)
            {
                this.parent = this.gameObject.GetComponentInParent<TraceGroup>();
            }

            if (this.grandParent == null)
            {
                this.grandParent = this.gameObject.GetComponentInParent<Traceable>();
            }
        }

        /// <summary>
        /// Reset the settings.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();

            if (this.UIObject)
            {
                Collider2D collider2D = this.gameObject.GetComponent<Collider2D>();
                if (!collider2D)
                {
                    this.gameObject.AddComponent<BoxCollider2D>();
                }
                else if (!collider2D.enabled)
                {
                    collider2D.enabled = true;
                }
            }
        }
    }
}
