using CalmScript;
using UnityEngine;

namespace ApplicationUI
{
    /// <summary>
    /// Calls the On All Stop Animation in Parent Grade Card. (Node)
    /// </summary>
    [ScriptNode("Actions/ParentGradeCard/ParentGradeCard On All Stop Animation", "Calls the On All Stop Animation in Parent Grade Card.")]
    internal sealed class ParentGradeCardCallOnAllStopAnimation : ScriptAction
    {
        /// <summary>
        /// Parent Grade Card (API)
        /// </summary>
        [ScriptPort("parentGradeCard", "The Parent Grade Card.")]
        private InputPort<ApplicationUI.ParentGradeCard> parentGradeCard = new InputPort<ApplicationUI.ParentGradeCard>();

        protected override void OnExecuted()
        {
            ApplicationUI.ParentGradeCard parentGradeCardInstance = parentGradeCard.GetValue();

            if (parentGradeCardInstance != null)
            {
                parentGradeCardInstance.OnAllStopAnimation();
            }


            this.SetAsDone();
        }
    }
}
