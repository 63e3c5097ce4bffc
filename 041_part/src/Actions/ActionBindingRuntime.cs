using System;
using System.Reflection;

namespace MVVM.Actions
{
    /// <summary>
    /// An action as its router invokes it: the view model method behind it.
    /// </summary>
    public class ActionBindingRuntime
    {
        private ActionBindingStatic staticData;
        private MethodInfo method;

        /// <summary>
        /// Construct an action information report class
        /// </summary>
        /// <param name="method">Corresponding method</param>
        /// <param name="attribute">Corresponding action description attribute</param>
        public ActionBindingRuntime(MethodInfo method, ActionAttribute attribute)
        {
            this.method = method;
            staticData = new ActionBindingStatic(method.Name, method.ToString(), attribute);
        }

        /// <summary>
        /// The binding information of the action.
        /// </summary>
        public ActionBindingStatic StaticData { get { return staticData; } }

        /// <summary>
        /// The parameters the action takes.
        /// </summary>
        public ParameterInfo[] GetParameters()
        {
            return method.GetParameters();
        }

        /// <summary>
        /// Invoke the action on its owner.
        /// </summary>
        /// <param name="owner">Instance object of the class containing the action</param>
        /// <param name="args">Corresponding parameter list</param>
        public void Invoke(object owner, object[] args)
        {
            method.Invoke(owner, args);
        }

        /// <summary>
        /// Finds the action of a view model type that matches the binding information.
        /// </summary>
        /// <returns>The action, or null when the type has no such action.</returns>
        public static ActionBindingRuntime GetRuntimeActionBinding(Type type, ActionBindingStatic action)
        {
            if (action == null)
            {
                return null;
            }

            foreach (ActionBindingRuntime runtimeAction in ReflectionUtility.ListAvailableRuntimeActions(type))
            {
                if (string.Equals(runtimeAction.StaticData.SerializeToString(), action.SerializeToString()))
                {
                    return runtimeAction;
                }
            }

            return null;
        }
    }
}
