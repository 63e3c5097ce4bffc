/*
 * Subscribes a script to changes of one data item on a view-model. OnModified remembers the
 * view-model type resolved from the input port, and OnExecuted uses that remembered type to find
 * the static data binding whose serialized string matches the data port. It then registers that
 * binding on the global scene view with a callback that queues each change, tagged with the linked
 * script, on an ObservedDataQueue component. The node marks itself done right after registering.
 */
using System;
using UnityEngine;
using MVVM.Actions;
using MVVM.Data;
using MVVM.ScriptNodes.Attributes;
using MVVM.View;
using CalmScript;

namespace MVVM.ScriptNodes
{
	[ScriptNode("Actions/MVVM/ViewModel/View Model Observe Data", "Subscribe to data change events.")]
	internal sealed class ObserveDataNode : ScriptAction, IViewModelInputType
	{
		[TypeFilter(SubclassType=typeof(IActionRouter))]
		[ScriptPort("viewModel", "View-model containing data to observe.")]
		private DynamicInputPort viewModelPort = new DynamicInputPort();

		[ScriptPort("data", "Serialized data binding string.")]
		[DataBindingPort()]
        private InputPort<string> dataStringPort = new InputPort<string>();

        public Type ViewModelType
        {
            get { return configuredViewModelType; }
        }

        /// <summary>
        /// Keeps the last non-null type seen on the view-model port, so an unresolved port leaves
        /// the previous type in place.
        /// </summary>
        private Type configuredViewModelType = null;

		protected override void OnModified()
		{
			Type newType = viewModelPort.GetValueType();

			bool changedViewModelType = configuredViewModelType != newType;

            if (newType != null && changedViewModelType)
            {
                configuredViewModelType = newType;
            }
		}

		protected override void OnExecuted()
		{
			// A missing or non-view-model value still ends the node as done, so the script flow
			// continues without a subscription.
			if (!viewModelPort.IsSet() || viewModelPort.GetValue() == null)
			{
				LogError("dataContext isn't assigned to valid object instance");

				SetAsDone();
				return;
			}

			// We need to get the concerete object of the View Model.
			ViewModel.ViewModel viewModel = viewModelPort.GetValue() as ViewModel.ViewModel;
			if (viewModel == null)
			{
				LogError(string.Format("View-model is unsupported type {0}", viewModelPort.GetValue().GetType()));

				SetAsDone();
				return;
			}

			var dataContext = viewModel.DataContext;

			string dataString = dataStringPort.GetValue();
			
			// The lookup uses the type captured in OnModified, not the type of the runtime
			// instance.
			DataBindingStatic[] dataBindings = ReflectionUtility.ListAvailableStaticData(configuredViewModelType);
						
			DataBindingStatic dataBinding = DataBindingStatic.GetDataMatchingString(dataString, dataBindings);

            MVVM.View.View sceneView = null;

			DataBindingEvent dataBindingEvent = new DataBindingEvent(dataBinding, (name, type, value) =>
            {         
                    // The scene view is looked up again on every change, and the queue component
                    // is created on first use.
                    sceneView = GlobalSceneView.GetOrCreateGlobalSceneView();

                    ObservedDataQueue observedDataQueue = sceneView.gameObject.GetComponent<ObservedDataQueue>();
					if (observedDataQueue == null)
					{
                        observedDataQueue = sceneView.gameObject.AddComponent<ObservedDataQueue>();
					}

                    observedDataQueue.AddChangedData(LinkedScript, name, type, value);
			});

            sceneView = GlobalSceneView.GetOrCreateGlobalSceneView();

			sceneView.AddDataBinding(dataContext, dataBindingEvent);

			SetAsDone();
		}
	}
}
