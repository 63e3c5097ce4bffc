/*
 * Holds an inventory item's id, how it is added and the weather condition it needs.
 * IsCondtionMatchWithCurrentWeather checks that condition against WeatherCenter's current weather.
 */
using System;

namespace CurlysWeather
{
    namespace Parts
    {
        /// <summary>
        /// An item of the inventory: equipped by the character (ITEM, PART) or placed in the scene (PROP).
        /// </summary>
        [Serializable]
        public class Item
        {
            public enum AddType
            {
                ITEM,
                PART,
                PROP
            }

            private string id;
            private AddType objectType;
            private Condition condition;

            public string Id { get { return id; } }

            public AddType ObjectType { get { return objectType; } }

            public Condition Condition { get { return condition; } }

            public Item(string id, AddType objectType, Condition condition)
            {
                this.id = id;
                this.objectType = objectType;
                this.condition = condition;
            }

            public bool IsCondtionMatchWithCurrentWeather()
            {
                // The weather is fetched on every call, so the answer follows later changes. A
                // null condition from the constructor would throw NullReferenceException here.
                return this.condition.IsMatched(WeatherCenter.GetWeather());
            }
        }
    }
}
