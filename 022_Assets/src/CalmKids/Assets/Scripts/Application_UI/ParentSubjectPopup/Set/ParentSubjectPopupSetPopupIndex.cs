using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Sets the popup index on a Parent Subject Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentSubjectPopup/Set/Set ParentSubjectPopup PopupIndex", "Sets the popup index on a Parent Subject Popup.")]
    internal sealed class ParentSubjectPopupSetPopupIndex : ScriptAction
    {
        /// <summary>
        /// Parent Subject Popup (API)
        /// </summary>
        [ScriptPort("parentSubjectPopup", "The Parent Subject Popup.")]
        private InputPort<ApplicationUI.ParentSubjectDetail> parentSubjectPopup = new InputPort<ApplicationUI.ParentSubjectDetail>();

        /// <summary>
        /// The popup index value to set for the Parent Subject Popup.
        /// </summary>
        [ScriptPort("popupIndex", "The popup index value to set for the Parent Subject Popup.")]
        private InputPort<int> popupIndex = new InputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentSubjectDetail parentSubjectPopupInstance = parentSubjectPopup.GetValue();

            if (parentSubjectPopupInstance != null)
            {
                parentSubjectPopupInstance.PopupIndex = popupIndex.GetValue();
            }
            else
            {
                LogError("Instance 'parentSubjectPopup' is null!");
            }

            this.SetAsDone();
        }
    }
}
