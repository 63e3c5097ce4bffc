/*
 * Abstract base for Unity views. It keeps a list of attached view models, forwards their
 * DataChanged events to the subclass hook, and sends named actions to them. Subclasses implement
 * two hooks: one for the first look at a context and one for each later property change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.ViewModel;

namespace FenlaTra.MVVM.View
{
    public abstract class View : MonoBehaviour
    {
        private List<ViewModel.ViewModel> attachedViewModels = new List<ViewModel.ViewModel>();

        protected abstract void OnDataContextAttached(IDataContext context);
        protected abstract void OnDataContextDataChange(IDataContext context, string property);

        /// <summary>
        /// Subscribes before calling the attach hook, so changes raised during the hook are also
        /// seen. Attaching the same view model twice subscribes twice, so each change and action is
        /// delivered twice.
        /// </summary>
        public void AttachViewModel(ViewModel.ViewModel viewModel)
        {
            attachedViewModels.Add(viewModel);
            viewModel.DataChanged += dataContext_DataChanged;

            OnDataContextAttached(viewModel);
        }

        public void DetachViewModel(ViewModel.ViewModel viewModel)
        {
            viewModel.DataChanged -= dataContext_DataChanged;
            // Remove drops only the first matching entry.
            attachedViewModels.Remove (viewModel);
        }

        public void ClearViewModels()
        {
            for (int i = 0; i < attachedViewModels.Count; i++)
            {
                attachedViewModels[i].DataChanged -= dataContext_DataChanged;
            }

            attachedViewModels.Clear ();
        }

        private void dataContext_DataChanged(IDataContext context, string property)
        {
            OnDataContextDataChange(context, property);
        }

        /// <summary>
        /// Every attached view model that declares the action runs it, so two view models sharing
        /// an action name both respond. A warning is logged only when none does.
        /// </summary>
        public void SendAction(string action)
        {
            int receivers = 0;

            Map(attachedViewModels, viewModel =>
            {
                if (viewModel.HasAction(action))
                {
                    viewModel.InvokeAction(action);
                    receivers++;
                }
            });

            if (receivers == 0) Debug.LogWarningFormat("No receiver for action {0}", action);
        }

        /// <summary>
        /// arg is typed object, so even an object array reaches InvokeAction's params as a single
        /// element. This is how SetGameData and SetMenuData receive their whole object[].
        /// </summary>
        public void SendActionArgs1(string action, object arg)
        {
            int receivers = 0;

            Map(attachedViewModels, viewModel =>
            {
                if (viewModel.HasAction(action))
                {
                    viewModel.InvokeAction(action, arg);
                    receivers++;
                }
            });

            if (receivers == 0) Debug.LogWarningFormat("No receiver for action {0}", action);
        }

        /// <summary>
        /// Enumerates the live list, so attaching or detaching on this view from inside an action
        /// would make the enumeration throw.
        /// </summary>
        static void Map<T>(IEnumerable<T> collection, Action<T> action)
        {
            foreach (T current in collection)
            {
                action(current);
            }
        }
    }
}
