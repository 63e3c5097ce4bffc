namespace MVVM.Actions
{
    /// <summary>
    /// What a view model type tells about one of its actions, without an instance: the method it is invoked by, its
    /// name and description as the editor shows them. Script nodes keep a binding as the string of
    /// <see cref="SerializeToString"/>, the method's signature.
    /// </summary>
    public class ActionBindingStatic
    {
        private string methodName;
        private string signature;
        private string actionName;
        private string description;

        /// <summary>
        /// Construct the binding information of an action.
        /// </summary>
        /// <param name="methodName">Name of the action method</param>
        /// <param name="signature">Signature of the action method</param>
        /// <param name="attribute">Action attribute of the method</param>
        public ActionBindingStatic(string methodName, string signature, ActionAttribute attribute)
        {
            this.methodName = methodName;
            this.signature = signature;
            actionName = attribute.Name;
            description = attribute.Description;
        }

        /// <summary>
        /// Name of the action method; the key of the action in its router.
        /// </summary>
        public string MethodName { get { return methodName; } }

        /// <summary>
        /// Action name, as the editor shows it.
        /// </summary>
        public string ActionName { get { return actionName; } }

        /// <summary>
        /// Action description.
        /// </summary>
        public string Description { get { return description; } }

        /// <summary>
        /// The binding as a string: the action method's signature, e.g. "Void SetTime(Single)".
        /// </summary>
        public string SerializeToString()
        {
            return signature;
        }

        /// <summary>
        /// Finds the action whose serialized string is the given one.
        /// </summary>
        /// <returns>The matching action, or null.</returns>
        /// <param name="actionString">Serialized action binding string.</param>
        /// <param name="availableActions">Actions to look in.</param>
        public static ActionBindingStatic GetActionMatchingString(string actionString, ActionBindingStatic[] availableActions)
        {
            if (string.IsNullOrEmpty(actionString) || availableActions == null)
            {
                return null;
            }

            for (int i = 0; i < availableActions.Length; i++)
            {
                if (string.Equals(actionString, availableActions[i].SerializeToString()))
                {
                    return availableActions[i];
                }
            }

            return null;
        }
    }
}
