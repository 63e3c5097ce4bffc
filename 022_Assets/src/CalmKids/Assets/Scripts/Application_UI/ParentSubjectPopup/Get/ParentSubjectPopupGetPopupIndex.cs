using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Gets the popup index from a Parent Subject Popup. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentSubjectPopup/Get/Get ParentSubjectPopup PopupIndex", "Gets the popup index from a Parent Subject Popup.")]
    internal sealed class ParentSubjectPopupGetPopupIndex : ScriptAction
    {
        /// <summary>
        /// Parent Subject Popup (API)
        /// </summary>
        [ScriptPort("parentSubjectPopup", "The Parent Subject Popup.")]
        private InputPort<ApplicationUI.ParentSubjectDetail> parentSubjectPopup = new InputPort<ApplicationUI.ParentSubjectDetail>();

        /// <summary>
        /// The popup index variable of type popup index on Parent Subject Popup.
        /// </summary>
        [ScriptPort("popupIndex", "The resulting popup index from the Parent Subject Popup.")]
        private OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentSubjectDetail parentSubjectPopupInstance = parentSubjectPopup.GetValue();

            if (parentSubjectPopupInstance != null)
            {
                result.Value = parentSubjectPopupInstance.PopupIndex;
            }
            else
            {
                 LogError("Instance 'parentSubjectPopup' is null!");
                result.Value = 0;
            }
            SetAsDone();
        }
    }
}
