/*
 * Displays and edits the player's garden rewards. Incoming RewardWater and RewardPlants values are
 * cached in read-only properties, and the water amount is printed. The public methods send actions
 * that change the stored rewards. The view never sets its own values, so new amounts appear only
 * when change notifications arrive.
 */
using UnityEngine;

using FenlaTra.MVVM;
using FenlaTra.MVVM.View;
using UnityEngine.UI;

namespace FenlaTra.MVVM.View
{
    public class RewardWaterView : View
    {
        [SerializeField]
        Text waterAmountText;

        float waterAmount = 0f;
        DataPlayerRewardModel.GardenPlant[] plants;

        public float WaterAmount
        {
            get
            {
                return waterAmount;
            }
            private set
            {
                waterAmount = value;
            }
        }

        public DataPlayerRewardModel.GardenPlant[] Plants
        {
            get
            {
                return plants;
            }
            private set
            {
                plants = value;
            }
        }

        protected override void OnDataContextAttached(IDataContext context)
        {
            OnDataContextDataChange(context, "RewardWater");
            OnDataContextDataChange(context, "RewardPlants");
        }

        protected override void OnDataContextDataChange(IDataContext context, string property)
        {
            if (string.Compare(property, "RewardWater") == 0)
            {
                float value;
                context.TryGetValue("RewardWater", out value);
                WaterAmount = value;

                if (waterAmountText != null)
                {
                    // N1 prints one decimal with culture group separators, so 1234.56 shows as
                    // "Water: 1,234.6" under an English culture.
                    waterAmountText.text = "Water: " + value.ToString ("N1");
                }
            }

            if (string.Compare(property, "RewardPlants") == 0)
            {
                DataPlayerRewardModel.GardenPlant[] value;
                context.TryGetValue("RewardPlants", out value);
                Plants = value;
            }
        }

        /// <summary>
        /// Overwrites the stored water amount. AddWater instead adds to the amount cached in the
        /// view model.
        /// </summary>
        public void SetWater(float vaule)
        {
            SendActionArgs1("SetRewardWater", vaule);
        }

        public void AddWater(float vaule)
        {
            SendActionArgs1("AddRewardWater", vaule);
        }

        /// <summary>
        /// The array travels as one object argument, so the action receives it whole.
        /// </summary>
        public void SetPlants(DataPlayerRewardModel.GardenPlant[] plants)
        {
            SendActionArgs1("SetRewardPlants", plants);
        }

        public void LoadRewards()
        {
            SendAction("LoadRewards");
        }
    }
}
