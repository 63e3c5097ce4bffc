using UnityEngine;
using UnityEngine.UI;

namespace CalmUI
{
	/// <summary>
	/// Outline around the glyphs of the UI Text on the same object, drawn in the effect color.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class UITextOutline : MonoBehaviour
	{
		[SerializeField]
		private Color outlineColor = Color.black;

		/// <summary>
		/// The color of the outline.
		/// </summary>
		public Color effectColor
		{
			get
			{
				return outlineColor;
			}
			set
			{
				outlineColor = value;
			}
		}
	}
}
