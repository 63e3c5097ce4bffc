/*
 * Branches on whether two data-name strings match exactly, running the true branch on a match and
 * the false branch otherwise. The view model type port is read only in OnModified and cached for
 * the ViewModelType property. Execution ignores that type and compares only the two name ports.
 */
using System;
using MVVM.Actions;
using MVVM.ScriptNodes.Attributes;
using MVVM.View;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/Branches/Compare Data Name", "Compare two data name strings, name is a combination of property name and type.")]
	internal sealed class DataNameBranchNode : BranchScriptAction, IViewModelInputType
	{
		[TypeFilter(SubclassType=typeof(ViewModel.ViewModel))]
		[ScriptPort("viewModelType", "The type of view model containing the data to compare with.")]
        private InputPort<Type> viewModelTypePort = new InputPort<Type>();

		[DataBindingPort]
		[AllowNull]
        [ScriptPort("dataNameA", "Data name to compare with.")]
		private InputPort<string> firstDataNamePort = new InputPort<string>();

        [DataBindingPort]
        [AllowNull]
        [ScriptPort("dataNameB", "Data name to compare with.")]
		private InputPort<string> secondDataNamePort = new InputPort<string>();

        public Type ViewModelType
        {
            get { return configuredViewModelType; }
        }

        /// <summary>
        /// Stays null until OnModified finds the type port set, and returns to null whenever the
        /// port is cleared.
        /// </summary>
        private Type configuredViewModelType = null;

        protected override void OnModified()
        {
            if (viewModelTypePort.IsSet())
            {
                configuredViewModelType = viewModelTypePort.GetValue();
            }
            else
            {
                configuredViewModelType = null;
            }

            base.OnModified();
        }

        protected override void OnExecuted()
        {
            string dataNameA = firstDataNamePort.GetValue();
            string dataNameB = secondDataNamePort.GetValue();

            // The static String.Equals compares ordinally and is case-sensitive. Two nulls count
            // as equal and one null as unequal, so "Health" against "health" takes the false
            // branch.
            if (String.Equals(dataNameA, dataNameB))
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
