/*
 * Graph action node whose port is named for a parent subject popup but typed ParentSubjectDetail;
 * it calls OnClose on that instance and then completes.
 */
using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On Close in Parent Subject Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentSubjectPopup/ParentSubjectPopup On Close", "Calls the On Close in Parent Subject Popup.")]
    public sealed class ParentSubjectPopupCallOnClose : ScriptAction
    {
        /// <summary>
        /// Parent Subject Popup (API)
        /// </summary>
        [ScriptPort("parentSubjectPopup", "The Parent Subject Popup.")]
        private InputPort<ApplicationUI.ParentSubjectDetail> parentSubjectPopup = new InputPort<ApplicationUI.ParentSubjectDetail>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentSubjectDetail parentSubjectPopupInstance = parentSubjectPopup.GetValue();

            // Without an instance the close is skipped and nothing is logged.
            if (parentSubjectPopupInstance != null)
            {
                parentSubjectPopupInstance.OnClose();
            }


            // Called on every path, so graph flow continues either way.
            this.SetAsDone();
        }
    }
}
