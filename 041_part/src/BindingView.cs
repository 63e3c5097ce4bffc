using MVVM.Actions;
using MVVM.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MVVM.View
{
    [AddComponentMenu("")]
    public sealed class View : MonoBehaviour
    {
        /// <summary>
        /// Mapping between context -> list of databindings that are attached to that context
        /// </summary>
        private Dictionary<IDataContext, List<IDataBinding>> dataBindings = new Dictionary<IDataContext, List<IDataBinding>>();
        /// <summary>
        /// A list of all actions that should get executed when the corresponding trigger (map button etc) gets called. Use AttachEventTarget to register items.
        /// </summary>
        private List<ActionEventTargetBase> actionBindings = new List<ActionEventTargetBase>();

        /// <summary>
        /// Adds the data binding.
        /// </summary>
        /// <param name="dataContext">Context.</param>
        /// <param name="dataBinding">Data binding.</param>
        public void AddDataBinding(IDataContext dataContext, IDataBinding dataBinding)
        {
            List<IDataBinding> bindings;

            // Check to see if we have any associated data bindings for the data context
            if (!dataBindings.TryGetValue(dataContext, out bindings))
            {
                // since this is the first binding to this context, we need to listen to the DataChanged event
                dataContext.DataChanged += dataContext_DataChanged;
                bindings = new List<IDataBinding>();
                dataBindings[dataContext] = bindings;
                // Cache the lookup so we don't need to do it again.
            }

            // Add the argument binding to our current collection
            bindings.Add(dataBinding);

            // Send the current value into the data binding when it's first added
            object value;
            if (dataContext.TryGetValue(dataBinding.StaticData.BindingName, out value))
            {
                // Warm the data by immediately passing it into the binding as "updates"
                dataBinding.UpdateBoundData(value);
            }
        }

        /// <summary>
        /// Clears the data bindings that are currently set on this view
        /// </summary>
        public void ClearDataBindings()
        {
            // Iterate over all the registered data contexts
            foreach (var contextList in dataBindings)
            {
                // unregister for the DataChanged call on each context
                contextList.Key.DataChanged -= dataContext_DataChanged;
                // clear the corresponding data binding list
                contextList.Value.Clear();
            }
            dataBindings.Clear();
        }

        /// <summary>
        /// Attachs the an action binding object to the view. This will setup any bindings for UI events
        /// </summary>
        /// <param name="actionEventTarget">Action event target.</param>
        public void AttachEventTarget(ActionEventTargetBase actionEventTarget)
        {
            actionBindings.Add(actionEventTarget);
            actionEventTarget.Subscribe();
        }

        /// <summary>
        /// Clears any event actions.
        /// </summary>
        public void ClearEventActions()
        {
            // iterate over the event action binders and unregister them
            int targetCount = actionBindings.Count;
            for (int i = 0; i < targetCount; i++)
            {
                actionBindings[i].UnSubscribe();
            }
            // clear the event binder list
            actionBindings.Clear();
        }

        /// <summary>
        /// Event handler for DataChanged events on contexts that we currently are tracking
        /// </summary>
        /// <param name="dataContext">Data context.</param>
        /// <param name="property">Property.</param>
        private void dataContext_DataChanged(IDataContext dataContext, string property)
        {
            // look "backwards" through our data bindings and see if any of them match the data argument binding name
            List<IDataBinding> bindings;
            if (!dataBindings.TryGetValue(dataContext, out bindings))
            {
                Debug.LogError("View received data changed event for unknown context. Unregistering this callback from the context.");
                dataContext.DataChanged -= dataContext_DataChanged;
                return;
            }

            int bindingCount = bindings.Count;
            for (int i = 0; i < bindingCount; i++)
            {
                var bind = bindings[i];
                if (string.Equals(property, bind.StaticData.BindingName))
                {
                    // We found a data argument binding that was supposed to get updated by this
                    // model property change, so go ahead and call it

                    // if we have an actual value, try to get it's current value
                    dataContext.TryGetValue(property, out object currentValue);
                    bind.UpdateBoundData(currentValue);
                }
            }
        }

        /// <summary>
        /// Unity callback when this view gets Destroyed. We want to unregister
        /// and disconnect all our data bindings when we're torn down.
        /// </summary>
        private void OnDestroy()
        {
            ClearDataBindings();
            ClearEventActions();
        }
    }
}
