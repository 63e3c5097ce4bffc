using System.Collections.Generic;

namespace MVVM.Actions
{
    /// <summary>
    /// The actions of a view model: its [Action] methods keyed by method name.
    /// </summary>
    public class ActionRouter : IActionRouter
    {
        private object actionOwner;
        private Dictionary<string, ActionBindingRuntime> actions = new Dictionary<string, ActionBindingRuntime>();

        /// <summary>
        /// Construct an action router
        /// </summary>
        /// <param name="actionOwner">Owner</param>
        public ActionRouter(object actionOwner)
        {
            this.actionOwner = actionOwner;

            foreach (var item in ReflectionUtility.ListAvailableRuntimeActions(actionOwner.GetType()))
            {
                actions[item.StaticData.MethodName] = item;
            }
        }

        public bool HasAction(string action)
        {
            return actions.ContainsKey(action);
        }

        /// <summary>
        /// Invoke an action; an unknown action is ignored.
        /// </summary>
        /// <param name="action">Action method name</param>
        /// <param name="args">Parameter List</param>
        public void InvokeAction(string action, params object[] args)
        {
            ActionBindingRuntime actionBinding;
            if (actions.TryGetValue(action, out actionBinding))
            {
                actionBinding.Invoke(actionOwner, args);
            }
        }
    }
}
