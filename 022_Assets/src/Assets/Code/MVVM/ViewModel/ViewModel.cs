/*
 * Base for view models. It composes a DataContext for named values and change events and an
 * ActionRouter for named actions, and exposes both through IDataContext and IActionRouter by
 * delegation.
 */
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.Data;

namespace FenlaTra.MVVM.ViewModel
{
    public class ViewModel : IDataContext, IActionRouter
    {
        private DataContext dataContext;
        private ActionRouter actionRouter;

        public event DataChangedEventHandler DataChanged
        {
            add 
            { 
                // Handlers are registered on the inner DataContext, which is where changes are
                // raised.
                dataContext.DataChanged += value; 
            }
            remove 
            { 
                dataContext.DataChanged -= value;
            }
        }

        /// <summary>
        /// Runs before any derived constructor body, so subclasses can call SetValue or subscribe
        /// to events from their own constructors.
        /// </summary>
        public ViewModel ()
        {
            dataContext = new DataContext (this);
            actionRouter = new ActionRouter (this);
        }

        public bool HasAction(string action)
        {
            return actionRouter.HasAction (action);
        }

        public void InvokeAction(string action, params object[] args)
        {
            actionRouter.InvokeAction (action, args);
        }

        public bool HasValue(string propertyName)
        {
            return dataContext.HasValue (propertyName);
        }

        /// <summary>
        /// Protected, so only subclasses publish values; through this class, views can only query
        /// and read them.
        /// </summary>
        protected void SetValue<T>(string propertyName, T value)
        {
            dataContext.SetValue (propertyName, value);
        }

        public T GetValue<T>(string propertyName)
        {
            return dataContext.GetValue<T> (propertyName);
        }

        public bool TryGetValue<T>(string propertyName, out T result)
        {
            return dataContext.TryGetValue<T> (propertyName, out result);
        }
    }
}
