/*
 * Describes a recipe of cloud types and turns it into a sprite-tag prompt for a text balloon.
 * Contains checks whether the clouds gathered so far match the start of the recipe, in order.
 * UpdateAndDraw highlights that many elements, then closes the balloon if the recipe is complete
 * or shows the prompt if it is not.
 */
namespace CurlysWeather.Combination
{
	using System.Collections.Generic;

	using System.Text;

	using CurlysWeather;
	
	using UnityEngine;

	public class Element
	{
		public string Type
		{
			get
			{
				return type;
			}
		}

		public bool Highlighted
		{
			get
			{
				return highlighted;
			}

			set
			{
				highlighted = value;
			}
		}

		private bool highlighted;

		private readonly string type = string.Empty;
		
		public Element(string type, bool highlighted = false)
		{
			this.type = type;
			this.highlighted = highlighted;
		}
	}

	public class Combo
	{
		private Element[] elements = null;

		public Combo(params Element[] list)
		{
			elements = list;
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			foreach(var e in elements)
			{
				// A type not listed below keeps index 0. A highlighted element uses the next
				// index, so a highlighted RainCloud gives sprite 3.
				int index = 0;

				switch(e.Type)
				{
					case "NormalCloud":
						index = 0;
						break;
					case "RainCloud":
						index = 2;
						break;
					case "SnowCloud":
						index = 4;
						break;
					case "Lightning":
						index = 6;
						break;
					case "Tornado":
						index = 8;
						break;
					case "Typhoon":
						index = 10;
						break;
				}

				if(e.Highlighted)
				{
					index++;
				}

				sb.Append(string.Format("<sprite={0}> + ", index));
			}
			
			// Removes the space and plus sign just before the final space, so "<sprite=0> +
			// <sprite=3> + " becomes "<sprite=0> + <sprite=3> " and then gets "= ?".
			sb.Remove(sb.Length - 3, 2);

			sb.Append("= ?");

			return sb.ToString();
		}

		public bool Contains(List<GameObject> clouds)
		{
			// Names are compared position by position, so [RainCloud] matches RainCloud+SnowCloud
			// but not NormalCloud+RainCloud. An empty list matches every combo.
			if(clouds.Count > elements.Length)
			{
				return false;
			}

			for(int i = 0; i < clouds.Count; i++)
			{
				bool same = clouds[i].name == elements[i].Type ? true : false;
				if(!same)
				{
					return false;
				}
			}

			return true;
		}

		public void UpdateAndDraw(int currentFloatingCloudCount, TextBalloon textBalloon, float waitingTime = 0f)
		{
			UpdateHighlight(currentFloatingCloudCount);

			bool isFull = currentFloatingCloudCount == elements.Length;
			if(isFull)
			{
				textBalloon.CloseBalloon();
				return;
			}

			textBalloon.PopUpText(ToString(), waitingTime);
		}

		private void UpdateHighlight(int currentFloatingCloudCount)
		{
			for(int i = 0; i < elements.Length; i++)
			{
				elements[i].Highlighted = i < currentFloatingCloudCount ? true : false;
			}
		}
	}
}
