using MVVM.Actions;
using MVVM.Data;

namespace MVVM.ViewModel
{
    /// <summary>
    /// Base of the view models: its [Data] properties form its <see cref="DataContext"/> and its [Action] methods
    /// its <see cref="ActionRouter"/>. A derived view model writes its data with DataContext.SetValue, by property
    /// name, so that views bound to the data follow it.
    /// </summary>
    public class ViewModel : IActionRouter
    {
        private DataContext dataContext;
        private ActionRouter actionRouter;

        public ViewModel()
        {
            dataContext = new DataContext(this);
            actionRouter = new ActionRouter(this);
        }

        /// <summary>
        /// The data of the view model.
        /// </summary>
        public DataContext DataContext { get { return dataContext; } }

        /// <summary>
        /// The actions of the view model.
        /// </summary>
        public IActionRouter ActionRouter { get { return actionRouter; } }

        public bool HasAction(string action)
        {
            return actionRouter.HasAction(action);
        }

        public void InvokeAction(string action, params object[] args)
        {
            actionRouter.InvokeAction(action, args);
        }
    }
}
