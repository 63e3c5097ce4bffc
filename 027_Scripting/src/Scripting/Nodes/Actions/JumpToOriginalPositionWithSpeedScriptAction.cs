using UnityEngine;

using CalmScript;
using InputModule.Movement.Components;
using Movement.Components;

namespace InputModule.Movement.ScriptingNodes.Actions
{
    /// <summary>
    /// Action for jumping to an object's original position and rotation with constant speed.
    /// </summary>
    [ScriptNode("Actions/Input/Jump To Original Position With Speed", "Jumps the input object to its' original position and rotation with a constant speed.")]
    internal sealed class JumpToOriginalPositionWithSpeedScriptAction : ScriptAction
    {
        /// <summary>
        /// The game object to jump to original position.
        /// </summary>
        [ScriptPort("inputObject", "The game object to jump.")]
        InputPort<GameObject> inputObject = new InputPort<GameObject>();

        /// <summary>
        /// The jump height.
        /// </summary>
        [ScriptPort("jumpHeight", "The jump height.")]
        InputPort<float> jumpHeight = new InputPort<float>(0.0f);

        /// <summary>
        /// The speed factor of the jump.
        /// </summary>
        [AllowOnlyPositive]
        [ScriptPort("jumpSpeedFactor", "The factor to multiply the speed with. 1 is the default speed, 0.5 twice as slow, 2 is twice as fast.")]
        InputPort<float> jumpSpeedFactor = new InputPort<float>(1.0f);

        /// <summary>
        /// If rotation should be taken into account when making the jump or not.
        /// </summary>
        [ScriptPort("ignoreRotation", "If rotation should be ignored for this jump. Otherwise, the original rotation will also be taken into account.")]
        InputPort<bool> ignoreRotation = new InputPort<bool>(false);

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

            GameObject jumpingObject = inputObject.GetValue();

            InputComponent inputComponent = jumpingObject.GetComponent<InputComponent>();
            transformJumper = jumpingObject.GetComponent<TransformJumper>();

            // When an InputComponent component was found on the input, let's jump it to the original position!
            if (inputComponent != null)
            {
                // Add a jumper if none was found
                if (transformJumper == null)
                {
                    transformJumper = jumpingObject.AddComponent<TransformJumper>();
                    addedComponent = true;
                }

                // Register for event
                transformJumper.OnFinishedJump += OnFinishedJump;

                transformJumper.JumpWithSpeed(inputComponent.OriginalPosition, ignoreRotation, inputComponent.OriginalRotation, jumpHeight, jumpSpeedFactor);
            }
            else
            {
                LogError("No Input component found on the input GameObject, no original position can be jumped to.");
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
