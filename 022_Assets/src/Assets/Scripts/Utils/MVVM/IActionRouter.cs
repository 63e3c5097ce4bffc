/*
 * Declares a way to invoke a named action with any number of arguments.
 */
namespace FenlaTra.MVVM
{
    public interface IActionRouter
    {
        void InvokeAction(string action, params object[] args);
    }
}
