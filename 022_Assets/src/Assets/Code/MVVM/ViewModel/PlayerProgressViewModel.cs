/*
 * Turns stored play results into five display strings for the statistics view. UpdateStatistics
 * reads results from the progression model and computes success count, success rate, average and
 * total play time, and play count. It formats each with a label and publishes it under the key
 * named in its Data attribute. It runs on every OnResultsUpdated event from the progression model
 * and on the refresh action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.Data;

namespace FenlaTra.MVVM.ViewModel
{
    public class PlayerProgressViewModel : ViewModel
    {
        string filterGamesByID = string.Empty;

        public PlayerProgressViewModel()
        {
            DataPlayerProgressionModel.OnResultsUpdated += new DataPlayerProgressionModel.OnResultsUpdatedEvent (UpdateStatistics);
        }

        [Data("SuccessCount", "The number of games a player has successfully played (met win condition/finished).")]
        public string SuccessCount { get; private set; }

        [Data("AverageSuccessRate", "Average success of played games presented in precentage.")]
        public string AverageSuccessRate { get; private set; }

        [Data("AveragePlayTime", "Average time player has played games.")]
        public string AveragePlayTime { get; private set; }

        [Data("PlayTime", "Total time spent in games by player.")]
        public string PlayTime { get; private set; }

        [Data("PlayCount", "Total number of games played.")]
        public string PlayCount { get; private set; }

        [Action("Refresh Database", "Force a refresh of statistics.")]
        public void RefreshDatabase()
        {
            UpdateStatistics();
        }

        void UpdateStatistics()
        {
            var results = FilterResultsWithID (DataPlayerProgressionModel.Results, filterGamesByID);

            int totalSuccessCount = CalculateSuccessCount (results);
            string successCountString = string.Format ("Total Successes: {0}", totalSuccessCount);
            SetValue("SuccessCount", successCountString);

            float averageSuccessRate = CalculateAverageSuccessRate (results);
            // The rate is a fraction shown as a rounded percentage: 2 successes in 3 games gives
            // 0.667 and "Success Rate: 67%".
            string averageSuccessRateString = string.Format("Success Rate: {0}%", Mathf.RoundToInt (averageSuccessRate * 100f));
            SetValue("AverageSuccessRate", averageSuccessRateString);

            float averagePlayTime = CalculateAveragePlayTime (results);
            // Seconds are floored, then formatted with escaped dots as hours, minutes and seconds,
            // so 3725.9 seconds shows as "Average Playtime: 1.02.05".
            string averagePlayTimeString = string.Format("Average Playtime: {0:h\\.mm\\.ss}", System.TimeSpan.FromSeconds(Mathf.FloorToInt(averagePlayTime)));
            SetValue("AveragePlayTime", averagePlayTimeString);

            float totalPlayTime = CalculatePlayTime (results);
            // The h specifier shows only the hours part of a TimeSpan and drops whole days, so
            // 90000 seconds (one day and one hour) prints as "Total Playtime: 1.00.00".
            string totalPlayTimeString = string.Format("Total Playtime: {0:h\\.mm\\.ss}", System.TimeSpan.FromSeconds(Mathf.FloorToInt(totalPlayTime)));
            SetValue("PlayTime", totalPlayTimeString);

            int totalPlayCount = CalculatePlayCount (results);
            string totalPlayCountString = string.Format ("Total Games: {0}", totalPlayCount);
            SetValue("PlayCount", totalPlayCountString);
        }

        DataPlayerProgressionModel.PlayResult[] FilterResultsWithID(IEnumerable<DataPlayerProgressionModel.PlayResult> results, string ID)
        {
            List<DataPlayerProgressionModel.PlayResult> values = new List<DataPlayerProgressionModel.PlayResult> ();

            foreach (var value in results)
            {
                if (!string.IsNullOrEmpty(ID) && value.gameID.Contains(ID))
                {
                    values.Add (value);
                }
                else
                {

                    values.Add(value);
                }

            }

            return values.ToArray();
        }

        int CalculateSuccessCount(DataPlayerProgressionModel.PlayResult[] results)
        {
            int sum = 0;

            foreach (var value in results)
            {
                if(value.successful)
                {
                    sum++;
                }
            }

            return sum;
        }

        /// <summary>
        /// Counts successes in a float so the division is fractional. An empty array returns 0
        /// instead of NaN.
        /// </summary>
        float CalculateAverageSuccessRate(DataPlayerProgressionModel.PlayResult[] results)
        {
            float sum = 0f;

            foreach (var value in results)
            {
                if (value.successful)
                {
                    sum++;
                }

            }

            if (results.Length == 0)
            {
                return 0f;
            }

            return sum/results.Length;
        }

        /// <summary>
        /// Mean play time in seconds per result, or 0 when there are no results.
        /// </summary>
        float CalculateAveragePlayTime(DataPlayerProgressionModel.PlayResult[] results)
        {
            float sum = 0f;

            foreach (var value in results)
            {
                sum += value.playTime;

            }

            if (results.Length == 0)
            {
                return 0f;
            }

            return sum/results.Length;
        }

        /// <summary>
        /// Needs no zero check, because an empty array simply sums to 0.
        /// </summary>
        float CalculatePlayTime(DataPlayerProgressionModel.PlayResult[] results)
        {
            float sum = 0f;

            foreach (var value in results)
            {
                sum += value.playTime;
            }

            return sum;
        }

        int CalculatePlayCount(DataPlayerProgressionModel.PlayResult[] results)
        {
            return results.Length;
        }
    }
}
