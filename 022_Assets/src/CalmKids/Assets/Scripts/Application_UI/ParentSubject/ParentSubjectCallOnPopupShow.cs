using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Popup Show in Parent Subject. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentSubject/ParentSubject On Popup Show", "Calls the On Popup Show in Parent Subject.")]
    internal sealed class ParentSubjectCallOnPopupShow : ScriptAction
    {
        /// <summary>
        /// Parent Subject (API)
        /// </summary>
        [ScriptPort("parentSubject", "The Parent Subject.")]
        private InputPort<ApplicationUI.ParentSubject> parentSubject = new InputPort<ApplicationUI.ParentSubject>();

        /// <summary>
        /// The popup index to call OnPopupShow in Parent Subject.
        /// </summary>
        [ScriptPort("popupIndex", "The popup index.")]
        private InputPort<int> popupIndex = new InputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentSubject parentSubjectInstance = parentSubject.GetValue();
            int popupIndexInstance = popupIndex.GetValue();

            if (parentSubjectInstance != null)
            {
                parentSubjectInstance.OnPopupShow(popupIndexInstance);
            }


            this.SetAsDone();
        }
    }
}
