/*
 * Exposes the player's water and garden plants from the static reward model and turns actions into
 * changes on that model. Updates come back through the OnRewardUpdated event, which republishes
 * both values.
 */
using System;
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.Actions;
using FenlaTra.MVVM.Data;

namespace FenlaTra.MVVM.ViewModel
{
    public class PlayerRewardViewModel : ViewModel
    {
        public PlayerRewardViewModel()
        {
            // The handler is attached before LoadRewards, so an update raised by the load is not
            // missed.
            DataPlayerRewardModel.OnRewardUpdated += new DataPlayerRewardModel.OnRewardUpdatedEvent (UpdateRewards);
            DataPlayerRewardModel.LoadRewards ();
        }

        [Data("RewardWater", "Current amount of water the player has.")]
        public float RewardWater { get; private set; }

        [Data("RewardPlants", "Current growth of plants the player has.")]
        public DataPlayerRewardModel.GardenPlant[] RewardPlants  { get; private set; }

        [Action("SetRewardWater", "Set water amount.")]
        public void SetRewardWater(float value)
        {
            DataPlayerRewardModel.SetWaterAmount (value);
        }

        [Action("AddRewardWater", "Add water relative to the current amount of water.")]
        public void AddRewardWater(float value)
        {
            // Adds to the cached RewardWater, which is only as current as the last UpdateRewards:
            // with 2.5 cached, adding 1 stores 3.5.
            var temp = RewardWater + value;
            DataPlayerRewardModel.SetWaterAmount(temp);
        }

        [Action("SetRewardPlants", "Set plant growth amount.")]
        public void SetRewardPlants(DataPlayerRewardModel.GardenPlant[] values)
        {
            DataPlayerRewardModel.SetPlantsProgress (values);
        }

        [Action("LoadRewards", "Load reward data from file.")]
        public void LoadRewards()
        {
            DataPlayerRewardModel.LoadRewards ();
        }

        void UpdateRewards()
        {
            // Both values are published under the keys that RewardWaterView listens for.
            DataPlayerRewardModel.PlayerReward reward = DataPlayerRewardModel.GetPlayerRewards;
            SetValue ("RewardWater", reward.water);
            SetValue ("RewardPlants", reward.plants);
        }
    }
}
