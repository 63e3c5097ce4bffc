namespace MVVM
{
    /// <summary>
    /// Interface wrapper around a action handling object. We can use this to
    /// do static validation against actions invoked on view models.
    /// </summary>
    public interface IActionRouter
    {
        /// <summary>
        /// Determines whether this instance has action the specified action.
        /// </summary>
        /// <returns><c>true</c> if this instance has action the specified action; otherwise, <c>false</c>.</returns>
        /// <param name="action">Action.</param>
        bool HasAction(string action);

        /// <summary>
        /// Invokes an action on this instance.
        /// </summary>
        /// <param name="action">Action.</param>
        /// <param name="args">Arguments.</param>
        void InvokeAction(string action, params object[] args);
    }
}
