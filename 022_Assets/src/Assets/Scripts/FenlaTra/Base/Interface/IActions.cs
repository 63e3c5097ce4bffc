using System;
using System.Reflection;
using System.Collections.Generic;

namespace FenlaTra.MVVM.Actions
{
    /// <summary>
    /// Action information report class
    /// </summary>
    public class ActionInfo
    {
        string actionName;
        string description;
        bool isDeprecated;

        MethodInfo method;

        /// <summary>
        /// Construct an action information report class
        /// </summary>
        /// <param name="method">Corresponding method</param>
        /// <param name="attribute">Corresponding action description attribute</param>
        public ActionInfo(MethodInfo method, ActionAttribute attribute)
        {
            this.method = method;
            actionName = attribute.Name;
            description = attribute.Description;
            isDeprecated = attribute.Deprecated;
        }

        /// <summary>
        /// method name
        /// </summary>
        public string MethodName { get { return method.Name; } }
        /// <summary>
        /// Registered action name
        /// </summary>
        public string ActionName { get { return actionName; } }
        /// <summary>
        /// Action description
        /// </summary>
        public string Description { get { return description; } }
        /// <summary>
        /// Is it deprecated?
        /// </summary>
        public bool IsDeprecated { get { return isDeprecated; } }

        /// <summary>
        /// Invoke an action
        /// </summary>
        /// <param name="obj">Instance object of the class containing the action</param>
        /// <param name="args">Corresponding parameter list</param>
        /// <returns>Method return value</returns>
        public object Invoke(object obj, params object[] args)
        {
            if (method == null) return null;
            return method.Invoke(obj, args);
        }
    }

    /// <summary>
    /// action router
    /// </summary>
    public class ActionRouter
    {
        object actionOwner;
        Dictionary<string, ActionInfo> actions = new Dictionary<string, ActionInfo>();

        /// <summary>
        /// Construct an action router
        /// </summary>
        /// <param name="actionOwner">Owner</param>
        public ActionRouter(object actionOwner)
        {
            this.actionOwner = actionOwner;

            foreach (var item in ReflectionUtility.ListAvailableActions(actionOwner))
            {
                var key = item.MethodName;
                actions[key] = item;
            }
        }

        public bool HasAction(string action)
        {
            return actions.ContainsKey(action);
        }

        /// <summary>
        /// Invoke an action
        /// </summary>
        /// <param name="action">Action Name</param>
        /// <param name="args">Parameter List</param>
        public void InvokeAction(string action, params object[] args)
        {
            if (actions.TryGetValue(action, out ActionInfo actionInfo))
                actionInfo.Invoke(actionOwner, args);
        }
    }

    /// <summary>
    /// action attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ActionAttribute : Attribute
    {
        string name;
        string description;
        bool deprecated;

        /// <summary>
        /// Construct action attribute
        /// </summary>
        /// <param name="name">Custom action name</param>
        /// <param name="description">custom action description</param>
        /// <param name="deprecated">Is it deprecated?</param>
        public ActionAttribute(string name, string description, bool deprecated = false)
        {
            this.name = name;
            this.description = description;
            this.deprecated = deprecated;
        }
        /// Custom action name
        public string Name { get { return name; } }
        /// custom action description
        public string Description { get { return description; } }
        /// Is it deprecated?
        public bool Deprecated { get { return deprecated; } }
    }
}
