/*
 * Branches on whether two event-name strings match exactly. It mirrors the data-name branch, but
 * its type port accepts any UnityEngine.Object subclass and is exposed as ViewType. The cached
 * type only describes the node; execution compares nothing but the two name ports.
 */
using System;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.View;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/Branches/Compare Event Name", "Compare two event name strings.")]
	internal sealed class EventNameBranchNode : BranchScriptAction, IViewInputType
	{
		[TypeFilter(SubclassType=typeof(UnityEngine.Object))]
		[ScriptPort("viewType", "The type of view containing the event to compare with.")]
        private InputPort<Type> viewTypePort = new InputPort<Type>();

		[EventBindingPort]
		[AllowNull]
        [ScriptPort("eventNameA", "Event name to compare with.")]
		private InputPort<string> firstEventNamePort = new InputPort<string>();

        [EventBindingPort]
        [AllowNull]
        [ScriptPort("eventNameB", "Event name to compare with.")]
		private InputPort<string> secondEventNamePort = new InputPort<string>();

        public Type ViewType
        {
            get { return configuredViewType; }
        }

        /// <summary>
        /// Refreshed on every OnModified, and null whenever the view type port is unset.
        /// </summary>
        private Type configuredViewType = null;

        protected override void OnModified()
        {
            if (viewTypePort.IsSet())
            {
                configuredViewType = viewTypePort.GetValue();
            }
            else
            {
                configuredViewType = null;
            }

            base.OnModified();
        }

        protected override void OnExecuted()
        {
            string eventNameA = firstEventNamePort.GetValue();
            string eventNameB = secondEventNamePort.GetValue();

            // Ordinal, case-sensitive comparison where null equals null; for example "Click" and
            // "click" run the false branch.
            if (String.Equals(eventNameA, eventNameB))
            {
                ExecuteOnTrue();
            }
            else
            {
                ExecuteOnFalse();
            }
        }
    }
}
