/*
 * Tracks one exercise from menu selection to saved result and derives its difficulty level. The
 * menu side supplies game ID, level definitions and menu tags through SetMenuData. The game side
 * supplies success, play time and game tags through SetGameData. SaveCurrentExercise merges the
 * tags and reports the result to the progression model. The level is recomputed from stored
 * results matching the game ID: on menu selection, on request, and on every OnResultsUpdated
 * event. It is published as ExerciseDifficultyLevel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.Data;
using FenlaTra.MVVM.View;

namespace FenlaTra.MVVM.ViewModel
{
    public class ExerciseProgress : ViewModel
    {
        public string[] menuTags;
        public string[] gameTags;

        /// <summary>
        /// The result being assembled for the current play. gameID and level come from the menu
        /// side, success and playTime from the game side, and tags are filled in at save time.
        /// </summary>
        public class ExerciseData
        {
            public string gameID;
            public bool success;
            public float playTime;
            public int level;
            public string[] tags;

            public ExerciseData()
            {

            }
        }

        [Data("ExerciseDifficultyLevel", "")]
        public int ExerciseDifficultyLevel { get; private set; }
        [Data("LoadExercise", "Game ready to be loaded.")]
        public string LoadExercise { get; private set; }

        private ExerciseData currentExerciseData;
        public ExerciseData CurrentExerciseData
        {
            get
            {
                return currentExerciseData;
            }
            private set
            {
                currentExerciseData = value;
            }
        }

        private ExerciseDataMenuView.LevelDefinitions[] levelDefinitions;
        public ExerciseDataMenuView.LevelDefinitions[] LevelDefinitions
        {
            get
            {
                return levelDefinitions;
            }
            private set
            {
                levelDefinitions = value;
            }
        }

        public  ExerciseProgress()
        {
            // Subscribes to the static progression event, so every change to stored results
            // recalculates the level.
            DataPlayerProgressionModel.OnResultsUpdated += new DataPlayerProgressionModel.OnResultsUpdatedEvent(UpdateStatistics);
        }

        [Action("RecalculateExerciseLevel", "Recalculate the difficulty level.")]
        public void RecalculateExerciseLevel()
        {
            RecalculateLevel();
        }

        [Action("SetMenuData", "Set the current exercise to read/write data of.")]
        public void SetMenuData(object[] data)
        {
            SetExerciseMenuData((string)data[0], (ExerciseDataMenuView.LevelDefinitions[])data[1], (string[])data[2]);
        }

        [Action("SetGameData", "Set the second part of game data.")]
        public void SetGameData(object[] data)
        {
            SetExerciseGameData((bool)data[0], (float)data[1], (string[])data[2]);
        }

        [Action("SaveCurrentExercise", "Finalize exercise data.")]
        public void SaveCurrentExercise()
        {
            SaveExerciseData();
        }

        [Action("ClearData", "Delete the saved player data FOREVER.")]
        public void ClearData()
        {
            ClearExerciseData();
        }

        public void UpdateStatistics()
        {
            RecalculateLevel();
        }

        /// <summary>
        /// Keeps results whose gameID contains id as a substring, so id "mem" also matches
        /// "memory2". A null or empty id yields an empty array.
        /// </summary>
        DataPlayerProgressionModel.PlayResult[] FilterResultsWithID(IEnumerable<DataPlayerProgressionModel.PlayResult> results, string id)
        {
            List<DataPlayerProgressionModel.PlayResult> values = new List<DataPlayerProgressionModel.PlayResult> ();

            foreach (var value in results)
            {
                if (!string.IsNullOrEmpty(id) && value.gameID.Contains(id))
                {
                    values.Add (value);
                }
            }

            return values.ToArray();
        }
        
        /// <summary>
        /// Walks the definitions in ascending level order and keeps the last one whose playthrough
        /// and ratio thresholds are both met, stopping at the first one that is not. Example:
        /// levels 1 (0 plays, 0), 2 (5, 0.5) and 3 (10, 0.7), with 8 plays at 0.6, yield 2, because
        /// level 3 needs 10 plays. If even the first is unmet, index stays 0 and the lowest level
        /// is returned. Null or empty definitions give 1.
        /// </summary>
        int CalculateLevel(ExerciseDataMenuView.LevelDefinitions[] leveldef, ExerciseStatistics statistics)
        {
            if (leveldef != null && leveldef.Length > 0)
            {
                // Array.Sort reorders the caller's array in place, so LevelDefinitions stays
                // sorted afterwards.
                Array.Sort(leveldef, (x, y) => x.level.CompareTo(y.level));

                int index = 0;

                for (int i = 0; i < leveldef.Length; i++)
                {
                    if(leveldef[i].playthroughs > statistics.totalCount || leveldef[i].successRatio > statistics.successRatio)
                    {
                        break;
                    }

                    index = i;
                }

                return leveldef[index].level;
            }

            return 1;
        }

        void CalculateResults(DataPlayerProgressionModel.PlayResult[] results, out int total, out int successes, out float ratio)
        {
            int successTotal = 0;
            total = results.Length;

            foreach (var value in results)
            {
                if (value.successful)
                {
                    successTotal++;
                }
            }

            successes = successTotal;

            // Guarded because 0f/0f gives NaN. With 3 successes in 4 results, ratio is 0.75.
            if(total > 0)
            {
                ratio = (float)successes / (float)total;
            }
            else
            {
                ratio = 0f;
            }
        }

        public void RecalculateLevel()
        {
            // Created lazily because a level can be requested before any menu data exists. Its
            // gameID is then null, the filter returns nothing and every statistic is zero.
            if(CurrentExerciseData == null)
            {
                CurrentExerciseData = new ExerciseData ();
            }

            var results = FilterResultsWithID (DataPlayerProgressionModel.Results, currentExerciseData.gameID);

            ExerciseStatistics stats = new ExerciseStatistics ();

            CalculateResults (results, 
                out stats.totalCount,
                out stats.successCount,
                out stats.successRatio);

            CurrentExerciseData.level = CalculateLevel (LevelDefinitions, stats);

            // Published under the key that ExerciseDataGameView reads into its level field.
            SetValue("ExerciseDifficultyLevel", CurrentExerciseData.level);
        }

        public void SetExerciseGameData(bool success, float playTime, string[] tags)
        {
            if(CurrentExerciseData == null)
            {
                CurrentExerciseData = new ExerciseData ();
            }

            CurrentExerciseData.success = success;
            CurrentExerciseData.playTime = playTime;
            gameTags = tags;
        }

        public void SetExerciseMenuData(string gameID, ExerciseDataMenuView.LevelDefinitions[] levelDefinitions, string[] tags)
        {
            if(CurrentExerciseData == null)
            {
                CurrentExerciseData = new ExerciseData ();
            }

            // Level definitions and game ID are stored before RecalculateLevel, which reads both.
            LevelDefinitions = levelDefinitions;
            CurrentExerciseData.gameID = gameID;
            menuTags = tags;

            RecalculateLevel ();
        }

        public void SaveExerciseData()
        {
            if(CurrentExerciseData != null)
            {
                // Concat throws if either tag array is null, so both SetMenuData and SetGameData
                // must run before saving. The level reported is the one last computed by
                // RecalculateLevel.
                CurrentExerciseData.tags = menuTags.Concat(gameTags).ToArray();
                DataPlayerProgressionModel.ReportGameResult(CurrentExerciseData.gameID, CurrentExerciseData.success, CurrentExerciseData.playTime, CurrentExerciseData.level, CurrentExerciseData.tags);
            }
            else
            {
                Debug.LogWarning("Could not save execise data. No current exercise data set.");
            }
        }

        public void ClearExerciseData()
        {
            DataPlayerProgressionModel.ClearGameResult ();
        }

        /// <summary>
        /// Filled by CalculateResults and read by CalculateLevel.
        /// </summary>
        struct ExerciseStatistics
        {
            public int successCount;
            public int totalCount;
            public float successRatio;
        }
    }
}
