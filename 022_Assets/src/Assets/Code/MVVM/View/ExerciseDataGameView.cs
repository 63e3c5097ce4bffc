/*
 * Sits in a game scene and mirrors the current difficulty level from the view model into level. It
 * reports the outcome of a play through three actions sent in a fixed order.
 */
using UnityEngine;

using FenlaTra.MVVM;
using UnityEngine.SceneManagement;

namespace FenlaTra.MVVM.View
{
    public class ExerciseDataGameView : View
    {
        /// <summary>
        /// Stays at 1 until a context supplies ExerciseDifficultyLevel.
        /// </summary>
        public int level = 1;

        protected override void OnDataContextAttached(IDataContext context)
        {
            OnDataContextDataChange(context, "ExerciseDifficultyLevel");
        }

        protected override void OnDataContextDataChange(IDataContext context, string property)
        {
            if(string.Compare(property, "ExerciseDifficultyLevel") == 0)
            {
                context.TryGetValue("ExerciseDifficultyLevel", out level);
            }
        }

        private void Start()
        {
            
        }

        /// <summary>
        /// Values are packed in the order SetGameData casts them: bool, float, string array. The
        /// result is saved before the level is recalculated.
        /// </summary>
        public void SetGameData(bool success, float playTime, string[] tags)
        {
            object[] data = { (object)success, (object)playTime, (object)tags };
            SendActionArgs1("SetGameData", data);
            SendAction("SaveCurrentExercise");
            SendAction("RecalculateExerciseLevel");
        }
    }
}
