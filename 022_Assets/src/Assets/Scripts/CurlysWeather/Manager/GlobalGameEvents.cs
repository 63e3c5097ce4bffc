using System;
using UnityEngine;

namespace CurlysWeather
{
    /// <summary>
    /// Events of the game that are not changes of weather. (Those are in WeatherCenter.)
    /// </summary>
    public static class GlobalGameEvents
    {
        public static event Action OnStartTornado;
        public static event Action OnEndTornado;
        public static event Action OnThundered;
        public static event Action<bool> OnChangedCloth;
        public static event Action<bool> OnUsingItem;
        public static event Action<bool> OnChangedHasItem;
        public static event Action<bool> OnDragging;
        public static event Action<string> OnTouchedCharacter;
        public static event Action<Parts.Item> OnDroppedItem;
        public static event Action<Parts.Item> OnDroppedProp;
        public static event Action<string, Vector3> OnDroppedWeatherElement;
        public static event Action<string, int> OnUpdateCloudCount;
        public static event Action<int> OnChangedSliderValue;

        // An item or a part is dropped on the character.
        public static void DroppedItem(Parts.Item item)
        {
            if (OnDroppedItem != null) OnDroppedItem(item);
        }

        // A prop is dropped in the scene.
        public static void DroppedProp(Parts.Item item)
        {
            if (OnDroppedProp != null) OnDroppedProp(item);
        }

        // A weather element (cloud, lightning...) is dropped at the world position. (zero when its button is clicked)
        public static void DroppedWeatherElement(string elementName, Vector3 worldPosition)
        {
            if (OnDroppedWeatherElement != null) OnDroppedWeatherElement(elementName, worldPosition);
        }

        public static void UpdateCloudCount(string cloudName, int count)
        {
            if (OnUpdateCloudCount != null) OnUpdateCloudCount(cloudName, count);
        }

        public static void Thundered()
        {
            if (OnThundered != null) OnThundered();
        }

        public static void ChangedSliderValue(int value)
        {
            if (OnChangedSliderValue != null) OnChangedSliderValue(value);
        }

        public static void ChangedCloth(bool gotCloth)
        {
            if (OnChangedCloth != null) OnChangedCloth(gotCloth);
        }

        public static void ChangedHasItem(bool hasItem)
        {
            if (OnChangedHasItem != null) OnChangedHasItem(hasItem);
        }

        public static void Dragging(bool isDropped)
        {
            if (OnDragging != null) OnDragging(isDropped);
        }
    }
}
