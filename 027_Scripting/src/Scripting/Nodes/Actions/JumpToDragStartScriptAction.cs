using UnityEngine;

using CalmScript;
using InputModule.Movement.Components;
using Movement.Components;

namespace InputModule.Movement.ScriptingNodes.Actions
{
    /// <summary>
    /// Action for jumping to the position and rotation where the last drag action began.
    /// </summary>
    [ScriptNode("Actions/Input/Jump To Drag Start", "Jumps the draggable object to the position and rotation where its last drag action begun.")]
    internal sealed class JumpToDragStartScriptAction : ScriptAction
    {
        /// <summary>
        /// The game object to jump to drag start.
        /// </summary>
        [ScriptPort("draggable", "The game object to jump.")]
        InputPort<GameObject> draggable = new InputPort<GameObject>();

        /// <summary>
        /// The jump height.
        /// </summary>
        [ScriptPort("jumpHeight", "The jump height.")]
        InputPort<float> jumpHeight = new InputPort<float>(0.0f);

        /// <summary>
        /// The time (or seconds) it should take for this jump to perform.
        /// </summary>
        [AllowOnlyPositive]
        [ScriptPort("jumpTime", "The jump time (in seconds).")]
        InputPort<float> jumpTime = new InputPort<float>(0.5f);

        #region Fields

        /// <summary>
        /// The transform jumper on the game object.
        /// </summary>
        TransformJumper transformJumper;

        /// <summary>
        /// If we added a component to issue this jump (in case none already existed on the object).
        /// </summary>
        bool addedComponent;

        #endregion

        #region Script Methods

        /// <summary>
        /// Script initialization method.
        /// </summary>
        protected override void OnInit(bool stage)
        {
            base.OnInit(stage);

            transformJumper = null;
        }

        /// <summary>
        /// Called when the script node should exit and clean up any custom data.
        /// </summary>
        protected override void OnDeinit(bool stage)
        {
            base.OnDeinit(stage);

            ClearTransformJumper();
        }

        /// <summary>
        /// Called when this script action is executed.
        /// </summary>
        protected override void OnExecuted()
        {
            addedComponent = false;

            GameObject jumpingObject = draggable.GetValue();

            Draggable draggableComponent = jumpingObject.GetComponent<Draggable>();
            transformJumper = jumpingObject.GetComponent<TransformJumper>();

            // When an draggableComponent component was found on the input, let's jump it to the drag start!
            if (draggableComponent != null)
            {
                // Add a jumper if none was found
                if (transformJumper == null)
                {
                    transformJumper = jumpingObject.AddComponent<TransformJumper>();
                    addedComponent = true;
                }

                // Register for event
                transformJumper.OnFinishedJump += OnFinishedJump;

                // Never ignore rotation for this jump
                bool ignoreRotation = false;

                transformJumper.Jump(draggableComponent.LatestDragStartPosition, ignoreRotation, draggableComponent.LatestDragStartRotation, jumpHeight, jumpTime);
            }
            else
            {
                LogError("No Draggable component found on the input GameObject, no drag start position can be jumped to.");
                SetAsDone();
            }
        }

        /// <summary>
        /// Called when this action's jump has finished.
        /// </summary>
        /// <param name="startPosition">The position the jump was started at.</param>
        /// <param name="endPosition">The position the jump was finished at.</param>
        void OnFinishedJump(Vector3 startPosition, Vector3 endPosition)
        {
            ClearTransformJumper();
            SetAsDone();
        }

        /// <summary>
        /// Clears the TransformJumper.
        /// </summary>
        void ClearTransformJumper()
        {
            if (transformJumper != null)
            {
                transformJumper.OnFinishedJump -= OnFinishedJump;

                if (addedComponent)
                {
                    GameObject.Destroy(transformJumper);
                }

                transformJumper = null;
            }
        }

        #endregion
    }
}
