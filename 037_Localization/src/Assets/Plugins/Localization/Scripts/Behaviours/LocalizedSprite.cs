using UnityEngine;
using System;
#pragma warning disable 649

namespace Localization.Behaviours
{
	/// <summary>
	/// A normal Sprite component that displays a localized Sprite.
	/// </summary>
	/// <description>
	/// Displays a sprite that is localized. The sprites are linked to a language ID.
	/// Whenever the sprite could not be found for the current language ID it displays the default sprite.
	/// </description>
	[RequireComponent(typeof(SpriteRenderer))]
	[AddComponentMenu("Localization/Localized Sprite")]
	internal class LocalizedSprite : MonoBehaviour
	{
		/// <summary>
		/// Simple serializable class for a localized Sprite
		/// </summary>
		[Serializable]
		internal class LocalSprite
		{
			[SerializeField, Tooltip("Language Id, should be same as specified in localization editor.")]
			internal string locale = "en";

			[SerializeField, Tooltip("Sprite")]
			internal Sprite sprite = null;
		}
		
		[SerializeField, Tooltip("Localized sprites")]
		private LocalSprite[] sprites = null;

		[SerializeField, Tooltip("Default sprite. This is used if there's no sprite for current language code configured.")]
		private Sprite defaultSprite = null;

		private SpriteRenderer spriteRenderer = null;

        /// <summary>
        /// Gets the Sprite currently used to display a localized Sprite.
        /// </summary>
        /// <value>The Sprite currently used to display a localized Sprite.</value>
        public Sprite Sprite { get; private set; }

		private DateTime lastLocalUpdate = DateTime.MinValue;

		private void Start()
		{
			spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
			UpdateLocalizedSprite();
		}
		
		private void Update()
		{
			if (DateTime.Compare(Localization.LastLocalizationChange, lastLocalUpdate) > 0)
			{
				lastLocalUpdate = DateTime.Now;
				UpdateLocalizedSprite();
			}
		}

		private void UpdateLocalizedSprite()
		{
			Sprite matchedSprite = null;
			string currentLanguageCode = Localization.CurrentLanguageCode;

			// find localization match for current language code
			for (int index = 0; index < sprites.Length; index ++)
			{
				if (sprites[index].locale == currentLanguageCode)
				{
					matchedSprite = sprites[index].sprite;
					break;
				}
			}
			
			if (matchedSprite != null)
			{
				Sprite = matchedSprite;
				spriteRenderer.sprite = matchedSprite;
			}
			else
			{
				Sprite = defaultSprite;
				spriteRenderer.sprite = defaultSprite;
			}
		}
	}
}
