/*
 * Offers a single button handler that sends the ClearData action. The exercise view model answers
 * it by calling ClearGameResult on the progression model.
 */
using UnityEngine;

using FenlaTra.MVVM;

namespace FenlaTra.MVVM.View
{
    public class ExerciseDataUtilsView : View
    {
        protected override void OnDataContextAttached(IDataContext context)
        {
            
        }

        protected override void OnDataContextDataChange(IDataContext context, string property)
        {
            
        }
        
        public void ClearPlayerData()
        {
            SendAction("ClearData");
        }
    }
}
