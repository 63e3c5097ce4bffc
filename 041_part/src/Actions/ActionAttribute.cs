using System;

namespace MVVM.Actions
{
    /// <summary>
    /// Marks a view model method as an action that views and scripts can invoke. The action is keyed by the
    /// method's name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        private string name;
        private string description;

        /// <summary>
        /// Construct action attribute
        /// </summary>
        /// <param name="name">Custom action name, as the editor shows it</param>
        /// <param name="description">custom action description</param>
        public ActionAttribute(string name, string description)
        {
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// Custom action name
        /// </summary>
        public string Name { get { return name; } }

        /// <summary>
        /// custom action description
        /// </summary>
        public string Description { get { return description; } }
    }
}
