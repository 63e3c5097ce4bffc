/*
 * Bridges paint notifications from the ColorSelector on this object into script graphs. Start
 * first collects the ObjectPaintEvent node from each listed receiver's current stage, then
 * subscribes to the ColorSelector; each OnPaint call is then forwarded to every collected node,
 * and OnDestroy unsubscribes. Nodes are gathered only once, in Start.
 */
using System.Collections.Generic;

using UnityEngine;

using CalmScript;

using Exercise.Paint;

namespace Exercise.ScriptingNodes
{
    /// <summary>
    /// Sends paint events to the attached script component when it gets painted. NOTE: Requires a "ColorSelector" component on the same attached game object!
    /// </summary>
    [RequireComponent(typeof(ColorSelector))]
    [AddComponentMenu("SolvoVex/Exercise/Paint Script Event Trigger")]
    public class PaintScriptEventTrigger : MonoBehaviour, IPaintEventSubscriber
    {
        private List<ObjectPaintEvent> paintScriptEventNodes = new List<ObjectPaintEvent>();
        [Tooltip("The script components to send events to.")]
        [SerializeField]
        private List<ScriptComponent> EventReceivers;

        private bool LocateNodes()
        {
            // Cleared first so a repeated call does not add the same nodes twice.
            paintScriptEventNodes.Clear();

            if (EventReceivers != null && EventReceivers.Count > 0)
            {
                for (int i = 0; i < EventReceivers.Count; i++)
                {
                    // Receivers that are null or have no script or current stage are skipped
                    // rather than failing.
                    if (EventReceivers[i] != null && EventReceivers[i].Script != null
                        && EventReceivers[i].Script.CurrentStage != null)
                    {
                        ObjectPaintEvent paintEvent;
                        paintEvent = EventReceivers[i].Script.CurrentStage.FindNodeOfType<ObjectPaintEvent>();

                        if (paintEvent != null)
                        {
                            paintScriptEventNodes.Add(paintEvent);
                        }
                    }
                }

                // True whenever the receiver list is non-empty, even if no node was found; Start
                // ignores the result.
                return true;
            }

            return false;
        }

        private bool SubscribeToEvents()
        {
            ColorSelector col = gameObject.GetComponent<ColorSelector>();
            // The Unity object bool check yields false without calling Subscribe when no
            // ColorSelector is present.
            return col && col.Subscribe(this);
        }

        private bool UnsubscribeFromEvents()
        {
            ColorSelector col = gameObject.GetComponent<ColorSelector>();
            return col && col.Unsubscribe(this);
        }

        private void Start()
        {
            LocateNodes();
            SubscribeToEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        void IPaintEventSubscriber.OnPaint(GameObject paintedObject, int paintPercentageData)
        {
            // With no collected nodes the paint notification is simply dropped.
            for (int i = 0; i < paintScriptEventNodes.Count; i++)
            {
                paintScriptEventNodes[i].Invoke(paintedObject, paintPercentageData);
            }
        }
    }
}
