/*
 * Turns screen touches into a stream of wand positions for a MagicWandRenderer. Each frame it
 * reads Input.touches and tracks each finger in a TouchTracker keyed by fingerId. Moves inside a
 * dead zone sized from the screen width are ignored, and long moves are filled with intermediate
 * points so the renderer receives a denser trail. A tracker can own an instantiated touch-effect
 * object under the touch panel, which is destroyed when its finger disappears. A page set through
 * IMagicWandPageClient can supply its own effect prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Acronym.MagicWand
{
    public class MagicWandInput : MonoBehaviour, IPixelToCanvas, IMagicWandPageClient
    {
        public GameObject TouchEffect;
        public Panel_MagicWand TouchPanel;
        public MagicWandRenderer Renderer;

        /// <summary>
        /// Dead-zone radius as a fraction of screen width; FillRatio scales the spacing of points
        /// inserted along long moves.
        /// </summary>
        [Range(0, 0.1F)]
        public float DeadZoneRatio = 0.0025f;
        [Range(0.5f, 20f)]
        public float FillRatio = 1;

        public int CanvasWidth {
            get {
                return Screen.width;
            }
        }

        public int CanvasHeight {
            get {
                return Screen.height;
            }
        }

        // -- Accessed by TouchTracker --
        public GameObject ActiveTouchEffect {
            get {
                // A page's own effect prefab takes precedence over this component's default.
                return magicWandPage != null && magicWandPage.TouchEffect != null ? magicWandPage.TouchEffect : TouchEffect;
            }
        }

        Vector2 IPixelToCanvas.PixelToCanvas(Vector2 pixel) {
            // Canvas size equals the screen size here, so the result equals the input pixel.
            return new Vector2(pixel.x / Screen.width * CanvasWidth, pixel.y / Screen.height * CanvasHeight);
        }
        // -- End --

        private readonly Dictionary<int, TouchTracker> touchTrackers = new Dictionary<int, TouchTracker>();
        /// <summary>
        /// Dead-zone radius in pixels and its square, computed once in Start from the screen width
        /// at that moment.
        /// </summary>
        private float deadZone;
        private float deadZoneSqr;

        private MagicWandPage magicWandPage;

        /// <summary>
        /// Finger id plus a position already converted through IPixelToCanvas.
        /// </summary>
        private struct WandTouch
        {
            private readonly int fingerId;
            private readonly Vector2 position;

            public WandTouch(IPixelToCanvas converter, Touch touch) : this(converter, touch.fingerId, touch.position) {}
            public WandTouch(IPixelToCanvas converter, int fingerId, Vector2 position)
            {
                this.fingerId = fingerId;
                this.position = converter.PixelToCanvas(position);
            }

            public int FingerId { get { return fingerId; } }
            public Vector2 Position { get { return position; } }
        }

        /// <summary>
        /// Per-finger state: the last registered position and, when a panel and an effect prefab
        /// exist, an effect object under the panel that follows that position.
        /// </summary>
        private class TouchTracker
        {
            private readonly Canvas canvas;
            private GameObject effect;

            public TouchTracker(MagicWandInput controller, Vector2 position)
            {
                if (controller == null) throw new NullReferenceException("controller");

                // Without a panel or prefab no effect is made and canvas stays unassigned; the
                // Position setter checks effect first, so canvas is only read once it has been
                // set.
                if (controller.TouchPanel != null && controller.ActiveTouchEffect != null) {
                    canvas = controller.TouchPanel.GetComponentInParent<Canvas>();
                    effect = Instantiate(controller.ActiveTouchEffect);
                    effect.SetActive(true);
                    effect.transform.SetParent(controller.TouchPanel.transform, false);
                    effect.layer = controller.TouchPanel.gameObject.layer; 
                }

                Position = position;
            }

            private Vector2 position;
            public Vector2 Position {
                get {
                    return position;
                }
                set {
                    position = value;
                    if (effect != null) {
                        Vector2 localPoint;
                        // RectTransformUtility expects a null camera for Screen Space - Overlay
                        // canvases, so the canvas camera is passed only in Screen Space - Camera
                        // mode.
                        Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
                        var rect = (RectTransform)canvas.transform;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, position, cam, out localPoint);
                        effect.transform.localPosition = new Vector3(localPoint.x, localPoint.y, -10f);
                    }
                }
            }

            /// <summary>
            /// Destroys the effect object; DeregisterTouch drops the tracker itself.
            /// </summary>
            public void Stop() {
                if (effect != null) {
                    Destroy(effect);
                    effect = null;
                }
            }
        }

        /// <summary>
        /// Editor Reset hook that picks up a renderer on the same GameObject.
        /// </summary>
        private void Reset()
        {
            Renderer = GetComponent<MagicWandRenderer>();
        }

        private void Start() {
            ConvertDeadZoneSize();
        }

        /// <summary>
        /// Each frame, fingers still touching update their tracker, new fingers get one, and each
        /// tracked finger missing from Input.touches is deregistered. The keys are copied first
        /// because DeregisterTouch removes dictionary entries.
        /// </summary>
        private void Update() {
            var stoppedTouchIds = new List<int>(touchTrackers.Keys);
            foreach (var touch in Touches) {
                stoppedTouchIds.Remove(touch.FingerId);

                TouchTracker tracker;
                if (touchTrackers.TryGetValue(touch.FingerId, out tracker)) {
                    // A move no larger than the dead zone is ignored entirely: the tracker keeps
                    // its old position and the renderer gets nothing.
                    float sqrMag = (touch.Position - tracker.Position).sqrMagnitude;
                    // player can hold down without moving, or the device has some weird finger jitter
                    if (sqrMag > deadZoneSqr) {
                        float mag = Mathf.Sqrt(sqrMag);
                        // Example: a width of 1080 with DeadZoneRatio 0.0025 gives deadZone 2.7. A
                        // 10-pixel move with FillRatio 1 gives floor(10 / 2.7) = 3 steps at lerp
                        // factors 0, 1/3 and 2/3, and 0 or 1 steps register the touch directly.
                        int steps = Mathf.FloorToInt(mag / (deadZone * FillRatio));
                        if (steps > 1) {
                            for (int i = 0; i < steps; ++i) {
                                var lerpFactor = (float)i / steps;
                                var pos = Vector2.Lerp(tracker.Position, touch.Position, lerpFactor);
                                var subtouch = new WandTouch(this, touch.FingerId, pos);
                                RegisterTouch(subtouch);
                            }
                        } else {
                            RegisterTouch(touch);
                        }
                    }
                } else {
                    RegisterTouch(touch);
                }
            }

            stoppedTouchIds.ForEach(id => DeregisterTouch(id));
        }

        /// <summary>
        /// Converts each current touch; the query is evaluated afresh each time it is enumerated.
        /// </summary>
        private IEnumerable<WandTouch> Touches {
            get {
                return Input.touches.Select(it => new WandTouch(this, it));
            }
        }

        private void ConvertDeadZoneSize()
        {
            deadZone = Screen.width * DeadZoneRatio;
            deadZoneSqr = deadZone * deadZone;
        }

        /// <summary>
        /// Creates a tracker on a finger's first registration and otherwise moves it. In both cases
        /// the tracker's position is forwarded to the renderer when one is set.
        /// </summary>
        private void RegisterTouch(WandTouch touch) {
            TouchTracker tracker;
            if (!touchTrackers.TryGetValue(touch.FingerId, out tracker)) {
                var newTracker = new TouchTracker(this, touch.Position);
                touchTrackers[touch.FingerId] = newTracker;
                tracker = newTracker;
            } else {
                tracker.Position = touch.Position;
            }

            if (Renderer != null) {
                Renderer.AddPosition(tracker.Position);
            }
        }

        /// <summary>
        /// Destroys the finger's effect and forgets its tracker; an unknown id only logs a warning.
        /// </summary>
        private void DeregisterTouch(int fingerId) {
            TouchTracker tracker;
            if (touchTrackers.TryGetValue(fingerId, out tracker)) {
                tracker.Stop();
                touchTrackers.Remove(fingerId);
            } else {
                Debug.LogWarningFormat("DeregisterTouch: finger Id {0} not found!", fingerId);
            }
        }

        /// <summary>
        /// The page's touch effect is used by trackers created after this call.
        /// </summary>
        void IMagicWandPageClient.SetPage(MagicWandPage page) {
            magicWandPage = page;
        }
    }
}
