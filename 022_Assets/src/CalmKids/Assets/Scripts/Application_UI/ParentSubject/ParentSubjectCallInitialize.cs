/*
 * Graph action node that calls Initialize on the parent subject read from its input port, then
 * completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the Initialize in Parent Subject. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentSubject/ParentSubject Initialize", "Calls the Initialize in Parent Subject.")]
    internal sealed class ParentSubjectCallInitialize : ScriptAction
    {
        /// <summary>
        /// Parent Subject (API)
        /// </summary>
        [ScriptPort("parentSubject", "The Parent Subject.")]
        private InputPort<ApplicationUI.ParentSubject> parentSubject = new InputPort<ApplicationUI.ParentSubject>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentSubject parentSubjectInstance = parentSubject.GetValue();

            // A null port value skips the call without logging.
            if (parentSubjectInstance != null)
            {
                parentSubjectInstance.Initialize();
            }


            // Runs on both paths, after Initialize when it was called.
            this.SetAsDone();
        }
    }
}
