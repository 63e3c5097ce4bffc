/*
 * Exposes Unity's PointerEventData to the visual scripting graph as separate nodes. Each node is a
 * sealed ScriptAction or BranchScriptAction, labelled by its ScriptNode attribute with a menu
 * path, a description and a Unity docs key. On OnExecuted, every node reads the event data from
 * its input port once. It then does one of three things: copies a property or method result to an
 * output port, branches on a boolean property, or writes an input port's value back into the event
 * data. A null event data never throws: getters publish a fixed default, setters write nothing,
 * and branch nodes take the false path. Plain getters and setters end with SetAsDone, while branch
 * nodes call ExecuteOnTrue or ExecuteOnFalse instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

namespace CalmScript
{
    #region Get
    /// <summary>
    /// Publishes the event data's clickTime as a float. With no event data, the output falls back
    /// to 0, which looks the same as a genuine click time of 0.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData ClickTime", "Gets the click time from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-clickTime")]
    internal sealed class PointerEventDataGetClickTime : ScriptAction
    {
        /// <summary>
        /// Source event data, read once per execution. A null value selects the default branch
        /// below rather than throwing.
        /// </summary>
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        /// <summary>
        /// Written on both paths of OnExecuted, so a value left from an earlier run is replaced
        /// either by the property or by the default.
        /// </summary>
        [ScriptPort("clickTime", "The resulting click time from the Pointer Event Data.")]
        OutputPort<float> result = new OutputPort<float>();

        /// <summary>
        /// Reads the input, copies one property, then signals completion. The same three-step shape
        /// repeats in each getter below, differing only in the property read and the default used.
        /// </summary>
        protected override void OnExecuted()
        {
            // Held in a local so the port is queried once, and the null test and the property read
            // use the same object.
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // PointerEventData is a reference type, so reading clickTime from null would raise a
            // NullReferenceException; this guard routes null to the default instead.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.clickTime;
            else
                result.Value = 0;

            // Called after the output is assigned, so the port already holds this run's value when
            // completion is signalled.
            SetAsDone();
        }
    }

    /// <summary>
    /// Copies delta, a Vector2. For a null event data the output becomes Vector2.zero, that is (0,
    /// 0), which cannot be told apart from a pointer that did not move.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData Delta", "Gets the delta from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-delta")]
    internal sealed class PointerEventDataGetDelta : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        /// <summary>
        /// Vector2 is a struct, so the output holds its own copy, and later changes to the event
        /// data do not alter the value already published.
        /// </summary>
        [ScriptPort("delta", "The resulting delta from the Pointer Event Data.")]
        OutputPort<Vector2> result = new OutputPort<Vector2>();

        protected override void OnExecuted()
        {
            // Same single read as in the other getters; the rest of the method works only on this
            // local.
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.delta;
            else
                result.Value = Vector2.zero;

            SetAsDone();
        }
    }

    /// <summary>
    /// Branch node for the dragging flag. It has no output port, so the flag can only be observed
    /// through which path fires. A null event data takes the false path, the same as a non-dragging
    /// pointer.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData Dragging", "Gets the dragging from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-dragging")]
    internal sealed class PointerEventDataGetDragging : BranchScriptAction
    {
        /// <summary>
        /// The only port on this node; downstream logic is chosen by the branch taken rather than
        /// by a value.
        /// </summary>
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();

        /// <summary>
        /// Unlike the plain getters, no SetAsDone call is made. Each of the three paths ends in
        /// exactly one call to ExecuteOnTrue or ExecuteOnFalse.
        /// </summary>
        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // Null is tested first, so dragging is never read from a missing object.
            if (_pointerEventData != null)
            {
                if (_pointerEventData.dragging)
                {
                    // Reached only when an event data exists and its dragging flag is true.
                    ExecuteOnTrue();
                }
                else
                {
                    // Reached when an event data exists but is not dragging. The null case below
                    // ends on the same call, so the false path alone does not show which of the
                    // two happened.
                    ExecuteOnFalse();
                }
            }
            else
                ExecuteOnFalse();
        }
    }

    /// <summary>
    /// Combines both styles: writes eligibleForClick to a bool output and also branches on it, so a
    /// graph can use the value, the path, or both.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData EligibleForClick", "Gets the eligible for click from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-eligibleForClick")]
    internal sealed class PointerEventDataGetEligibleForClick : BranchScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        /// <summary>
        /// Unlike the dragging branch node, this one exposes the flag as data as well as through
        /// the branch.
        /// </summary>
        [ScriptPort("eligibleForClick", "The resulting eligible for click from the Pointer Event Data.")]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // The short-circuit && leaves the property unread when the event data is null. For
            // example, null gives false, and an object with eligibleForClick true gives true. The
            // value is assigned before branching, so the port already holds it when either branch
            // call is made.
            result.Value = _pointerEventData != null && _pointerEventData.eligibleForClick;
            // Repeats the null test and property read to pick the branch. The chosen path matches
            // the value just written: true path for true, false path for false or null.
            if (_pointerEventData != null)
            {
                // Second read of the same property; nothing between the two reads changes the
                // event data.
                if (_pointerEventData.eligibleForClick)
                {
                    ExecuteOnTrue();
                }
                else
                {
                    ExecuteOnFalse();
                }
            }
            else
                ExecuteOnFalse();
        }
    }

    /// <summary>
    /// Copies enterEventCamera. A null event data yields null, so a null Camera on the output can
    /// mean either no event data or no camera recorded on it.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData EnterEventCamera", "Gets the enter event camera from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-enterEventCamera")]
    internal sealed class PointerEventDataGetEnterEventCamera : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("enterEventCamera", "The resulting enter event camera from the Pointer Event Data.")]
        OutputPort<Camera> result = new OutputPort<Camera>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // Camera is a reference type, so the output refers to the same Camera object the event
            // data holds.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.enterEventCamera;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes lastPress as a GameObject, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData LastPress", "Gets the last press from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-lastPress")]
    internal sealed class PointerEventDataGetLastPress : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("lastPress", "The resulting last press from the Pointer Event Data.")]
        OutputPort<GameObject> result = new OutputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // Only the event data is null-checked; if lastPress itself is null, that null is
            // passed through unchanged.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.lastPress;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies pointerCurrentRaycast. A struct output cannot hold null, so a missing event data
    /// yields new RaycastResult(), the struct's default, with a null gameObject and zero-valued
    /// numeric fields.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerCurrentRaycast", "Gets the pointer current raycast from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerCurrentRaycast")]
    internal sealed class PointerEventDataGetPointerCurrentRaycast : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerCurrentRaycast", "The resulting pointer current raycast from the Pointer Event Data.")]
        OutputPort<RaycastResult> result = new OutputPort<RaycastResult>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // The struct is copied into the output, so later raycasts stored in the event data do
            // not change the published value.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerCurrentRaycast;
            else
                result.Value = new RaycastResult();

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes pointerDrag, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerDrag", "Gets the pointer drag from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerDrag")]
    internal sealed class PointerEventDataGetPointerDrag : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerDrag", "The resulting pointer drag from the Pointer Event Data.")]
        OutputPort<GameObject> result = new OutputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerDrag;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes pointerEnter, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerEnter", "Gets the pointer enter from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerEnter")]
    internal sealed class PointerEventDataGetPointerEnter : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerEnter", "The resulting pointer enter from the Pointer Event Data.")]
        OutputPort<GameObject> result = new OutputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // A null result can mean either no event data or no entered object; the output alone
            // cannot separate the two.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerEnter;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies pointerId as an int. The default of 0 for a null event data can also be a real
    /// pointer id, so the output alone cannot show whether an event data was present.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerId", "Gets the pointer id from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerId")]
    internal sealed class PointerEventDataGetPointerId : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerId", "The resulting pointer id from the Pointer Event Data.")]
        OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerId;
            else
                result.Value = 0;

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes pointerPress, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerPress", "Gets the pointer press from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerPress")]
    internal sealed class PointerEventDataGetPointerPress : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerPress", "The resulting pointer press from the Pointer Event Data.")]
        OutputPort<GameObject> result = new OutputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerPress;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies pointerPressRaycast. It follows the same default rule as the current-raycast getter:
    /// a null event data yields a default RaycastResult rather than null.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PointerPressRaycast", "Gets the pointer press raycast from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerPressRaycast")]
    internal sealed class PointerEventDataGetPointerPressRaycast : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerPressRaycast", "The resulting pointer press raycast from the Pointer Event Data.")]
        OutputPort<RaycastResult> result = new OutputPort<RaycastResult>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pointerPressRaycast;
            else
                result.Value = new RaycastResult();

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies position as a Vector2. Vector2.zero is the default for null, so a real pointer at (0,
    /// 0) looks the same as a missing event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData Position", "Gets the position from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-position")]
    internal sealed class PointerEventDataGetPosition : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("position", "The resulting position from the Pointer Event Data.")]
        OutputPort<Vector2> result = new OutputPort<Vector2>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.position;
            else
                result.Value = Vector2.zero;

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes pressEventCamera, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PressEventCamera", "Gets the press event camera from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pressEventCamera")]
    internal sealed class PointerEventDataGetPressEventCamera : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pressEventCamera", "The resulting press event camera from the Pointer Event Data.")]
        OutputPort<Camera> result = new OutputPort<Camera>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pressEventCamera;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies pressPosition. Null input gives Vector2.zero, the same rule as the other Vector2
    /// getters.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData PressPosition", "Gets the press position from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pressPosition")]
    internal sealed class PointerEventDataGetPressPosition : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pressPosition", "The resulting press position from the Pointer Event Data.")]
        OutputPort<Vector2> result = new OutputPort<Vector2>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.pressPosition;
            else
                result.Value = Vector2.zero;

            SetAsDone();
        }
    }

    /// <summary>
    /// Publishes rawPointerPress, or null when there is no event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData RawPointerPress", "Gets the raw pointer press from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-rawPointerPress")]
    internal sealed class PointerEventDataGetRawPointerPress : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("rawPointerPress", "The resulting raw pointer press from the Pointer Event Data.")]
        OutputPort<GameObject> result = new OutputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.rawPointerPress;
            else
                result.Value = null;

            SetAsDone();
        }
    }

    /// <summary>
    /// Copies scrollDelta. A null event data yields Vector2.zero, which matches a frame with no
    /// scroll input.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData ScrollDelta", "Gets the scroll delta from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-scrollDelta")]
    internal sealed class PointerEventDataGetScrollDelta : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("scrollDelta", "The resulting scroll delta from the Pointer Event Data.")]
        OutputPort<Vector2> result = new OutputPort<Vector2>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                result.Value = _pointerEventData.scrollDelta;
            else
                result.Value = Vector2.zero;

            SetAsDone();
        }
    }

    /// <summary>
    /// A plain getter, unlike the dragging and eligibleForClick branch nodes: it writes a bool
    /// output and continues through SetAsDone. A null event data gives false.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Get/Get PointerEventData UseDragThreshold", "Gets the use drag threshold from a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-useDragThreshold")]
    internal sealed class PointerEventDataGetUseDragThreshold : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("useDragThreshold", "The resulting use drag threshold from the Pointer Event Data.")]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // Both paths assign the output before SetAsDone, as in every getter above.
            if (_pointerEventData != null)
                result.Value = _pointerEventData.useDragThreshold;
            else
                result.Value = false;

            SetAsDone();
        }
    }
    #endregion

    #region Calls
    /// <summary>
    /// Calls IsPointerMoving rather than reading a property, and stores its bool result. A null
    /// event data gives false, the same as a pointer that is not moving.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/PointerEventData Is Pointer Moving", "<para>Is the pointer moving.</para>", UnityDocsFunction = "EventSystems.PointerEventData.IsPointerMoving")]
    internal sealed class PointerEventDataCallIsPointerMoving : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("result", "<para>Moving.</para>")]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
            {
                // Called only after the null test, so the method never runs on a missing object.
                bool r = _pointerEventData.IsPointerMoving();
                result.Value = r;
            }
            else
                result.Value = false;

            // Reached on both paths, after result has been written on either one.
            SetAsDone();
        }
    }

    /// <summary>
    /// Calls IsScrolling and stores its bool result. A null event data gives false,
    /// indistinguishable from no scroll.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/PointerEventData Is Scrolling", "<para>Is scroll being used on the input device.</para>", UnityDocsFunction = "EventSystems.PointerEventData.IsScrolling")]
    internal sealed class PointerEventDataCallIsScrolling : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("result", "<para>Scrolling.</para>")]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
            {
                // The return value goes through a local before reaching the port, in the same way
                // as the other call nodes.
                bool r = _pointerEventData.IsScrolling();
                result.Value = r;
            }
            else
                result.Value = false;

            SetAsDone();
        }
    }

    /// <summary>
    /// Calls ToString on the event data. A null event data gives a null string, not an empty one,
    /// so downstream text nodes receive null in that case.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/PointerEventData To String", "Calls the To String in Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData.ToString")]
    internal sealed class PointerEventDataCallToString : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("result", "The return value.")]
        OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
            {
                // Invoked on a non-null object only, so the call itself cannot hit a null
                // receiver.
                string r = _pointerEventData.ToString();
                result.Value = r;
            }
            else
                result.Value = null;

            SetAsDone();
        }
    }
    #endregion

    #region Set
    /// <summary>
    /// Writes an InputButton enum value into button. With a null event data nothing is written and
    /// the value port is not read, yet the node still calls SetAsDone.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData Button", "Sets the button on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-button")]
    internal sealed class PointerEventDataSetButton : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        /// <summary>
        /// Value port, read only when a target event data exists.
        /// </summary>
        [ScriptPort("button", "The button value to set for the Pointer Event Data.")]
        InputPort<PointerEventData.InputButton> button = new InputPort<PointerEventData.InputButton>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // GetValue on the value port sits inside the guard, so the value is read only when
            // there is a target to receive it.
            if (_pointerEventData != null)
                _pointerEventData.button = button.GetValue();

            // Reached whether or not a write happened, so a missing event data does not change how
            // the node finishes.
            SetAsDone();
        }
    }

    /// <summary>
    /// Assigns clickCount from the int port unchanged. No range check is made here, so values such
    /// as -1 or 0 are stored as given.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData ClickCount", "Sets the click count on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-clickCount")]
    internal sealed class PointerEventDataSetClickCount : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        /// <summary>
        /// Any int is accepted; this node applies no clamping.
        /// </summary>
        [ScriptPort("clickCount", "The click count value to set for the Pointer Event Data.")]
        InputPort<int> clickCount = new InputPort<int>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                _pointerEventData.clickCount = clickCount.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Stores the float into clickTime as given. The ClickTime getter above reads the same property
    /// back.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData ClickTime", "Sets the click time on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-clickTime")]
    internal sealed class PointerEventDataSetClickTime : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("clickTime", "The click time value to set for the Pointer Event Data.")]
        InputPort<float> clickTime = new InputPort<float>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                _pointerEventData.clickTime = clickTime.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Overwrites delta with the Vector2 from the port. The struct is copied, so later edits to the
    /// source vector do not reach the event data.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData Delta", "Sets the delta on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-delta")]
    internal sealed class PointerEventDataSetDelta : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("delta", "The delta value to set for the Pointer Event Data.")]
        InputPort<Vector2> delta = new InputPort<Vector2>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // Skipped entirely for a null target; the existing delta of any other event data is
            // untouched.
            if (_pointerEventData != null)
                _pointerEventData.delta = delta.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the flag that the Dragging branch node tests. A later run of that node on the same
    /// event data takes the path matching the value written here, unless something changes it in
    /// between.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData Dragging", "Sets the dragging on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-dragging")]
    internal sealed class PointerEventDataSetDragging : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("dragging", "The dragging value to set for the Pointer Event Data.")]
        InputPort<bool> dragging = new InputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // With a null target the bool port is not read, mirroring the other setters.
            if (_pointerEventData != null)
                _pointerEventData.dragging = dragging.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Sets the flag that the EligibleForClick branch node reads, both for its output and for its
    /// branch choice.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData EligibleForClick", "Sets the eligible for click on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-eligibleForClick")]
    internal sealed class PointerEventDataSetEligibleForClick : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("eligibleForClick", "The eligible for click value to set for the Pointer Event Data.")]
        InputPort<bool> eligibleForClick = new InputPort<bool>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            if (_pointerEventData != null)
                _pointerEventData.eligibleForClick = eligibleForClick.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Replaces pointerCurrentRaycast with the struct from the port. The event data receives its
    /// own copy, so later changes to the port's value do not affect it.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerCurrentRaycast", "Sets the pointer current raycast on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerCurrentRaycast")]
    internal sealed class PointerEventDataSetPointerCurrentRaycast : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerCurrentRaycast", "The pointer current raycast value to set for the Pointer Event Data.")]
        InputPort<RaycastResult> pointerCurrentRaycast = new InputPort<RaycastResult>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // A default RaycastResult from the port is stored just like any other value; no
            // validation happens here.
            if (_pointerEventData != null)
                _pointerEventData.pointerCurrentRaycast = pointerCurrentRaycast.GetValue();

            SetAsDone();
        }
    }

    /// <summary>
    /// Assigns pointerDrag from a GameObject port. Only the event data is null-checked, so a null
    /// GameObject from the port is stored as is and clears pointerDrag.
    /// </summary>
    [ScriptNode("Actions/UI/EventSystems/PointerEventData/Set/Set PointerEventData PointerDrag", "Sets the pointer drag on a Pointer Event Data.", UnityDocsFunction = "EventSystems.PointerEventData-pointerDrag")]
    internal sealed class PointerEventDataSetPointerDrag : ScriptAction
    {
        [ScriptPort("pointerEventData", "The Pointer Event Data.")]
        InputPort<PointerEventData> pointerEventData = new InputPort<PointerEventData>();
        [ScriptPort("pointerDrag", "The pointer drag value to set for the Pointer Event Data.")]
        InputPort<GameObject> pointerDrag = new InputPort<GameObject>();

        protected override void OnExecuted()
        {
            PointerEventData _pointerEventData = pointerEventData.GetValue();
            // The GameObject is assigned by reference; the event data then refers to the same
            // object the port supplied.
            if (_pointerEventData != null)
                _pointerEventData.pointerDrag = pointerDrag.GetValue();

            SetAsDone();
        }
    }
    #endregion
}
