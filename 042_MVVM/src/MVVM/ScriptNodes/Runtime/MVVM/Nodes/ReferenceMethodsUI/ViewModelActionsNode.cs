/*
 * Exposes the static actions of a chosen view model type as extra output ports, each carrying that
 * action's serialized binding string. OnModified passes the type port's value to the base class,
 * which calls OnViewModelTypeChanged only when the type differs. That call refreshes the cached
 * bindings and resets the ports, and GatherExtraOutputPorts builds one port per cached binding.
 * The constructor disables bindings on the type port, so the type is set directly on the node.
 */
using System;
using UnityEngine;
using MVVM.Actions;
using MVVM.ViewModel;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModel/View Model Actions",
        "Reference view model actions.",
        Flags=ScriptNode.NodeFlags.CreateOutputWhenLinked)]
	internal sealed class ViewModelActionsNode : ViewModelScriptNode
	{
        [TypeFilter(SubclassType=typeof(MVVM.ViewModel.ViewModel))]
        [ScriptPort("viewModelType", "The type of view model to use.")]
        private InputPort<Type> viewModelType = new InputPort<Type>();

        /// <summary>
        /// Cached for the current type and null when no type is set, which produces zero output
        /// ports.
        /// </summary>
        private ActionBindingStatic[] actionBindings = null;

        private ExtraOutputPort[] actionBindingOutputPorts = null;

	    public ViewModelActionsNode()
	    {
	        viewModelType.AllowBindings = false;
	    }

        public override Color BackgroundColor
        {
            // Fixed, fully opaque background tint for this node.
            get { return new Color(0.89f, 0.85f, 1.0f, 1.0f); }
        }

        protected override void OnModified()
        {           
            Type newType = viewModelType.GetValue();

            EvaluateModifiedType(newType, typeof(ViewModel.ViewModel));
        }

        protected override void OnViewModelTypeChanged(Type newType)
	    {
	        if (newType != null)
	        {
	            actionBindings = ReflectionUtility.ListAvailableStaticActions(newType);
	        }
	        else
	        {
	            actionBindings = null;
	        }
	        
	        // Runs after actionBindings is replaced, so any port rebuild that follows sees the new
	        // list.
	        ResetPorts();
	    }

        protected override ExtraOutputPort[] GatherExtraOutputPorts()
        {
            actionBindingOutputPorts = CreateOutputPortsForActionBindings(actionBindings);
            return actionBindingOutputPorts;
        }

        private static ExtraOutputPort[] CreateOutputPortsForActionBindings(ActionBindingStatic[] actionBindings)
        {
            // Null bindings give an empty array rather than null.
            int actionBindingCount = actionBindings != null ? actionBindings.Length : 0;

            ExtraOutputPort[] outputPorts = new ExtraOutputPort[actionBindingCount];

            for (int outputPortIndex = 0; outputPortIndex < actionBindingCount; ++outputPortIndex)
            {    
                ActionBindingStatic actionBinding = actionBindings[outputPortIndex];

                OutputPort<string> actionIDPort = new OutputPort<string>();

                // Store serialized binding string in port.
                actionIDPort.Value = actionBinding.SerializeToString();

                // The id comes from the method name, while the port label uses the action name; a
                // method named Buy gets the id "action-Buy", so two bindings with the same method
                // name get the same id.
                string id = string.Format("action-{0}", actionBinding.MethodName);

                outputPorts[outputPortIndex] = new ExtraOutputPort(actionIDPort, actionBinding.ActionName, actionBinding.Description, id);
            }

            return outputPorts;
        }
	}
}
