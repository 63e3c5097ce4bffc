/*
 * Menu entry for one exercise. Its inspector fields describe the game, its tags and its level
 * thresholds. SelectExercise hands these to the view model and then loads the exercise scene.
 */
using System;
using UnityEngine;

using FenlaTra.MVVM;
using UnityEngine.SceneManagement;

namespace FenlaTra.MVVM.View
{
    public class ExerciseDataMenuView : View
    {
        /// <summary>
        /// One difficulty step: its level is granted when both the play count and the success ratio
        /// reach these thresholds, checked in ascending level order.
        /// </summary>
        [System.Serializable]
        public struct LevelDefinitions
        {
            public int level;
            public int playthroughs;
            public float successRatio;
        }

        public string levelName;

        public string gameID;
        public string[] tags;
        public LevelDefinitions[] levelDefinitions;

        protected override void OnDataContextAttached(IDataContext context)
        {
            
        }

        protected override void OnDataContextDataChange(IDataContext context, string property)
        {
            
        }

        public void SelectExercise()
        {
            // Element order must match the casts in SetMenuData: game ID, level definitions, tags.
            object[] data = { (object)gameID, (object)levelDefinitions, (object)tags };
            SendActionArgs1("SetMenuData", data);
            SceneManager.LoadScene(levelName);
        }
        
    }
}
