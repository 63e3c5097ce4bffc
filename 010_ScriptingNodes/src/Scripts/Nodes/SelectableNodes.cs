/*
 * Wraps members of Unity UI's Selectable as script action nodes: three neighbour lookups, an
 * interactability query, a Select call and eight property setters. Each node does its work inside
 * OnExecuted. It reads the target Selectable from its input port and acts on it only when that
 * value is non-null. It then writes any return value to its output port and calls SetAsDone.
 * Setter nodes read their value port only after the target passes the null check, so with no
 * target the value input is never read. Nodes share no state; each holds only its own port fields.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
    /// <summary>
    /// Calls the Find Selectable On Left in Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Selectable Find Selectable On Left", "Calls the Find Selectable On Left in Selectable." )]
    sealed class SelectableCallFindSelectableOnLeft : ScriptAction
    {
        /// <summary>
        /// Supplies the Selectable whose left-hand neighbour is looked up. GetValue is called on it
        /// exactly once per execution.
        /// </summary>
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Written on both branches of OnExecuted, so a value left over from an earlier run never
        /// survives a new one.
        /// </summary>
        [ScriptPort( "result", "The return value." )]
        OutputPort<global::UnityEngine.UI.Selectable> result = new OutputPort<global::UnityEngine.UI.Selectable>();

        /// <summary>
        /// The lookup and the completion both happen inside this one call; nothing is deferred to a
        /// later frame.
        /// </summary>
        protected override void OnExecuted()
        {
            // The local shadows the port field of the same name, which is why the port itself is
            // reached through this.
            var selectable = this.selectable.GetValue();
            // Unity overloads == for UnityEngine.Object, so a destroyed Selectable also compares
            // equal to null and takes the default branch.
            if( selectable != null )
            {
                // The lookup can return null when no neighbour is found. A null output therefore
                // does not by itself mean the input was missing.
                var r = selectable.FindSelectableOnLeft();
                // The reference is passed on unchanged; this node does not check the returned
                // Selectable further.
                this.result.Value = r;
            }
            else this.result.Value = default;
            // Reached on both branches, so the node is marked done even when no Selectable was
            // connected.
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Calls the Find Selectable On Right in Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Selectable Find Selectable On Right", "Calls the Find Selectable On Right in Selectable." )]
    sealed class SelectableCallFindSelectableOnRight : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Holds null after a run with no input, which is the default for this reference type.
        /// </summary>
        [ScriptPort( "result", "The return value." )]
        OutputPort<global::UnityEngine.UI.Selectable> result = new OutputPort<global::UnityEngine.UI.Selectable>();

        protected override void OnExecuted()
        {
            // Same shadowing as the other nodes: the local hides the field, and this.selectable
            // refers to the port.
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Differs from the left lookup only in direction; the null handling and completion
                // are identical.
                var r = selectable.FindSelectableOnRight();
                this.result.Value = r;
            }
            else this.result.Value = default;
            // Called after the output is written, so the result is already in place when the node
            // is marked done.
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Calls the Find Selectable On Up in Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Selectable Find Selectable On Up", "Calls the Find Selectable On Up in Selectable." )]
    sealed class SelectableCallFindSelectableOnUp : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Receives the neighbour above, or null when there is none or when no Selectable was
        /// supplied.
        /// </summary>
        [ScriptPort( "result", "The return value." )]
        OutputPort<global::UnityEngine.UI.Selectable> result = new OutputPort<global::UnityEngine.UI.Selectable>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Same pattern as the left and right lookups, so a change to null handling there
                // should be mirrored here.
                var r = selectable.FindSelectableOnUp();
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Calls the Is Interactable in Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Selectable Is Interactable", "Calls the Is Interactable in Selectable." )]
    sealed class SelectableCallIsInteractable : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Bool output, so a missing Selectable reports false. That is the same value a present but
        /// non-interactable Selectable gives.
        /// </summary>
        [ScriptPort( "result", "The return value." )]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // A method call, not a read of the interactable property. The set-interactable
                // node further down writes that property.
                var r = selectable.IsInteractable();
                this.result.Value = r;
            }
            else this.result.Value = default;
            // Completes the node whichever branch ran, after the bool has been stored.
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Calls the Select in Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Selectable Select", "Calls the Select in Selectable." )]
    sealed class SelectableCallSelect : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();

        /// <summary>
        /// Has no output port; its only effect is the Select call on the target.
        /// </summary>
        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Skipped without any error when the input is null; the node still completes
                // below.
                selectable.Select();
            }
            // Called unconditionally, so a graph continues past this node even when nothing was
            // selected.
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the animation triggers on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable AnimationTriggers", "Sets the animation triggers on a Selectable." )]
    sealed class SelectableSetAnimationTriggers : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Read only after the target passes the null check; with no Selectable, GetValue on this
        /// port is never called.
        /// </summary>
        [ScriptPort( "animationTriggers", "The animation triggers value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.AnimationTriggers> animationTriggers = new InputPort<global::UnityEngine.UI.AnimationTriggers>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // The port's value goes straight to the property setter; this node does not check
                // it.
                selectable.animationTriggers = this.animationTriggers.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the colors on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable Colors", "Sets the colors on a Selectable." )]
    sealed class SelectableSetColors : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// ColorBlock is a struct, so the whole block is replaced in one assignment. To change one
        /// colour, supply a full block that keeps the others.
        /// </summary>
        [ScriptPort( "colors", "The colors value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.ColorBlock> colors = new InputPort<global::UnityEngine.UI.ColorBlock>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Only reached when the target is present; the colours port is left unread
                // otherwise.
                selectable.colors = this.colors.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the image on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable Image", "Sets the image on a Selectable." )]
    sealed class SelectableSetImage : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// An Image reference for the Selectable. It is read only when a target exists.
        /// </summary>
        [ScriptPort( "image", "The image value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.Image> image = new InputPort<global::UnityEngine.UI.Image>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // The Image from the port, including null, is handed straight to the property
                // setter.
                selectable.image = this.image.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the interactable on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable Interactable", "Sets the interactable on a Selectable." )]
    sealed class SelectableSetInteractable : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// A false input turns interaction off and true turns it on. With no target the bool is not
        /// read.
        /// </summary>
        [ScriptPort( "interactable", "The interactable value to set for the Selectable." )]
        InputPort<bool> interactable = new InputPort<bool>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Writes the interactable property directly. The Is Interactable node above reads
                // its value through a method call instead.
                selectable.interactable = this.interactable.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the navigation on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable Navigation", "Sets the navigation on a Selectable." )]
    sealed class SelectableSetNavigation : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// Navigation is a struct, so mode and any explicit neighbours are supplied together as one
        /// value.
        /// </summary>
        [ScriptPort( "navigation", "The navigation value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.Navigation> navigation = new InputPort<global::UnityEngine.UI.Navigation>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Replaces the whole navigation setting at once, which can change what the left,
                // right and up lookup nodes return afterwards.
                selectable.navigation = this.navigation.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the sprite state on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable SpriteState", "Sets the sprite state on a Selectable." )]
    sealed class SelectableSetSpriteState : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// SpriteState is a struct assigned whole, so every sprite slot is taken from this one
        /// input.
        /// </summary>
        [ScriptPort( "spriteState", "The sprite state value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.SpriteState> spriteState = new InputPort<global::UnityEngine.UI.SpriteState>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Done only when the target is present; otherwise the node completes without
                // touching any sprites.
                selectable.spriteState = this.spriteState.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the target graphic on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable TargetGraphic", "Sets the target graphic on a Selectable." )]
    sealed class SelectableSetTargetGraphic : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// The Graphic the Selectable should drive. It is read only after the target passes the
        /// null check.
        /// </summary>
        [ScriptPort( "targetGraphic", "The target graphic value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.Graphic> targetGraphic = new InputPort<global::UnityEngine.UI.Graphic>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Whatever Graphic the port holds, null included, is given to the setter
                // unchanged.
                selectable.targetGraphic = this.targetGraphic.GetValue();
            }
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Sets the transition on a Selectable.
    /// </summary>
    [ScriptNode( "Actions/UI/Selectable/Set/Set Selectable Transition", "Sets the transition on a Selectable." )]
    sealed class SelectableSetTransition : ScriptAction
    {
        [ScriptPort( "selectable", "The Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable> selectable = new InputPort<global::UnityEngine.UI.Selectable>();
        /// <summary>
        /// The enum type is nested inside Selectable, which is why the port uses
        /// Selectable.Transition.
        /// </summary>
        [ScriptPort( "transition", "The transition value to set for the Selectable." )]
        InputPort<global::UnityEngine.UI.Selectable.Transition> transition = new InputPort<global::UnityEngine.UI.Selectable.Transition>();

        protected override void OnExecuted()
        {
            var selectable = this.selectable.GetValue();
            if( selectable != null )
            {
                // Assigns the enum value as received; the node does not check its range.
                selectable.transition = this.transition.GetValue();
            }
            SetAsDone();
        }
    }
}
