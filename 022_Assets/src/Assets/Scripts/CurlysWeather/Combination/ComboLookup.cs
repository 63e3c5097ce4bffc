/*
 * Holds the fixed table of cloud recipes and a map from names to sprite indices. It picks a recipe
 * at random from those that agree with the clouds gathered so far. FindComboRandomly filters the
 * table with Combo.Contains and draws one match with equal chance for each, returning null when
 * nothing matches. Each Combo here is one shared static instance, so highlight flags that
 * UpdateAndDraw sets on its elements stay set between lookups.
 */
namespace CurlysWeather.Combination
{
	using System.Collections.Generic;

	using UnityEngine;
	
	public class ComboLookup
	{
		public static Dictionary<string, int> SpriteIndexFinder
		{
			get
			{
				return spriteIndexFinder;
			}
		}
		
		/// <summary>
		/// Suffix for the highlighted form of a basic cloud key. Each highlighted key maps to the
		/// plain index plus one, the same numbering Combo.ToString uses.
		/// </summary>
		private const string HIGHLIGHT = "_HIGHLIGHT";

		/// <summary>
		/// Recipes are matched by their leading elements, so the order inside each Combo matters.
		/// The last long rain recipes end in Lightning, Tornado or Typhoon after five, six or seven
		/// RainClouds.
		/// </summary>
		private static List<Combo> list = new List<Combo>
		{
			new Combo
			(
				new Element("NormalCloud"),
				new Element("RainCloud")
			),
			
			new Combo
			(
				new Element("RainCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("SnowCloud")
			),
			
			new Combo
			(
				new Element("NormalCloud"),
				new Element("NormalCloud")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud")
			),

			new Combo
			(
				new Element("SnowCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("RainCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("RainCloud"),
				new Element("RainCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("NormalCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("NormalCloud"),
				new Element("RainCloud")
			),

			new Combo
			(
				new Element("NormalCloud"),
				new Element("NormalCloud"),
				new Element("NormalCloud")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud")
			),

			new Combo
			(
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud")
			),
			
			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("Lightning")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("Tornado")
			),

			new Combo
			(
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("RainCloud"),
				new Element("Typhoon")
			),
			
			new Combo
			(
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud")
			),
			
			new Combo
			(
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud"),
				new Element("SnowCloud")
			)

		};

		/// <summary>
		/// Numbers match the sprite tags in the prompt text. Plain clouds and weather marks take
		/// even numbers, and their highlighted or rain-cloud forms take the odd number after. The
		/// four wind levels take 12 to 15, keyed by their WindLevel values.
		/// </summary>
		private static Dictionary<string, int> spriteIndexFinder = new Dictionary<string, int>()
		{
			{"NormalCloud", 0},
			{"NormalCloud" + HIGHLIGHT, 1},
			{"RainCloud", 2},
			{"RainCloud" + HIGHLIGHT, 3},
			{"SnowCloud", 4},
			{"SnowCloud" + HIGHLIGHT, 5},
			{"Lightning", 6},
			{"LightningRainCloud", 7},
			{"Tornado", 8},
			{"TornadoRainCloud", 9},
			{"Typhoon", 10},
			{"TyphoonRainCloud", 11},
			
			{"wind" + CurlysWeather.Element.WindLevel.One.Value, 12},
			{"wind" + CurlysWeather.Element.WindLevel.Two.Value, 13},
			{"wind" + CurlysWeather.Element.WindLevel.Three.Value, 14},
			{"wind" + CurlysWeather.Element.WindLevel.Four.Value, 15}
		};

		public static Combo FindComboRandomly(List<GameObject> clouds)
		{
			List<Combo> combosIncludingClouds = FindCombosIncludingClouds(clouds);
			// For example, five RainClouds leave the Lightning, Tornado and Typhoon recipes. A
			// NormalCloud followed by a SnowCloud leaves two recipes. A first cloud named
			// Lightning leaves none, so null comes back.
			if(combosIncludingClouds == null || combosIncludingClouds.Count <= 0)
			{
				return null;
			}

			// Random.Range with integer bounds leaves out the upper bound, so with three matches
			// the index is 0, 1 or 2.
			var pickedCombo = combosIncludingClouds[Random.Range(0, combosIncludingClouds.Count)];
			return pickedCombo;
		}
	
		private static List<Combo> FindCombosIncludingClouds(List<GameObject> clouds)
		{
			return list.FindAll(combo => combo.Contains(clouds));
		}
	}
}
