/*
 * Builds a fixed table of every selectable item once, in the static constructor, and lets callers
 * fetch it for given weather data. Each Item carries its own Condition made of a temperature rule,
 * a wind level rule and the allowed weather kinds. The table itself is also keyed by Condition,
 * but only one entry, Condition.ALL, is added. Find therefore returns a copy of the full list
 * whenever that key matches, and callers must check each item's own condition.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CurlysWeather
{
    namespace Parts
    {
        public static class ItemTable
        {
            /// <summary>
            /// Maps a table-level condition to the items offered under it; filled once in the
            /// static constructor and only read afterwards.
            /// </summary>
            private static Dictionary<Condition, List<Item>> dictionary;

            static ItemTable()
            {
                dictionary = new Dictionary<Condition, List<Item>>();

                // One array shared by the bonfire, kite and fishing rod conditions; all three
                // reference this same instance.
                var weather = new WeatherCondition[]{
                    WeatherCondition.GetByElement(Element.Weather.Sun),
                    WeatherCondition.GetByElement(Element.Weather.Cloud1),
                    WeatherCondition.GetByElement(Element.Weather.Cloud2)
                };

                // The first five entries use the parameterless Condition; the umbrella and fishing
                // rod limit wind to the range from WindLevel.One to WindLevel.Three, and the
                // snowman and igloo need BelowZero temperature.
                var items = new List<Item>
                {
                    new Item("item_reset", Item.AddType.ITEM, new Condition()),
                    new Item("part_basic", Item.AddType.PART, new Condition()),
                    new Item("part_summerwear_set", Item.AddType.PART, new Condition()),
                    new Item("part_raincoat_set", Item.AddType.PART, new Condition()),
                    new Item("part_wintercoat_set", Item.AddType.PART, new Condition()),

                    new Item("prop_snowman", Item.AddType.PROP, new Condition(
                            TemperatureCondition.BelowZero,
                            WindLevelCondition.BelowFour,
                            new WeatherCondition[]{WeatherCondition.GetByElement(Element.Weather.All)})),

                    new Item("prop_igloo", Item.AddType.PROP, new Condition(
                            TemperatureCondition.BelowZero,
                            WindLevelCondition.BelowFour,
                            new WeatherCondition[]{WeatherCondition.GetByElement(Element.Weather.All)})),

                    new Item("prop_bonfire", Item.AddType.PROP, new Condition(
                            TemperatureCondition.All,
                            WindLevelCondition.BelowFour,
                            weather)),

                    new Item("item_kite", Item.AddType.ITEM, new Condition(
                            TemperatureCondition.All,
                            WindLevelCondition.BelowFour,
                            weather)),

                    new Item("item_umbrella", Item.AddType.ITEM, new Condition(
                            TemperatureCondition.All,
                            new WindLevelCondition(
                                Element.WindLevel.One.Value,
                                Element.WindLevel.Three.Value),
                            new WeatherCondition[]{
                                WeatherCondition.GetByElement(Element.Weather.Raindrop),
                                WeatherCondition.GetByElement(Element.Weather.Lightning),
                            })),

                    new Item("item_fishingrod", Item.AddType.ITEM, new Condition(
                            TemperatureCondition.AboveZero,
                            new WindLevelCondition(
                                Element.WindLevel.One.Value,
                                Element.WindLevel.Three.Value),
                            weather)),
                };

                dictionary.Add(Condition.ALL, items);
            }

            public static List<Item> Find(WeatherData weatherData)
            {
                // Returns the items of the first key whose condition matches; with only the
                // Condition.ALL entry, the result depends solely on whether that key matches the
                // given data.
                foreach (KeyValuePair<Condition, List<Item>> element in dictionary)
                {
                    if (element.Key.IsMatched(weatherData) == false)
                        continue;


                    // return ref as copy array
                    return new List<Item>(element.Value);
                }

                // Reached when no key matches; callers must handle null, as Inventory does by
                // showing nothing.
                LogManager.Log("Can't find item list.");
                return null;
            }
        }
    }
}
