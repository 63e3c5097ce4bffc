/*
 * Base for text components that show a localized string. It looks up the source text ID through
 * Localization. For right-to-left languages it wraps and flips the parsed text nodes before
 * shaping characters and converting digits. Subclasses supply the font metrics, text area size and
 * alignment changes, and receive the finished string through LocalizedTextUpdate. The text is
 * refreshed on Start, whenever SourceText is assigned, and on any frame where
 * Localization.LastLocalizationChange is later than the last refresh time.
 */
using System;
using UnityEngine;
using Localization.Internal;
using System.Collections.Generic;

namespace Localization.Behaviours
{
	[AddComponentMenu("")]
	public abstract class LocalizedTextBehaviour : MonoBehaviour
	{
		[Tooltip("Should this text have multiple lines.")]
		public bool IsMultiLine = false;

		[UnityEngine.SerializeField, Tooltip("Localized text ID.")]
		private string sourceText;

		private bool previousRtl = false;
		private DateTime lastTextUpdate = DateTime.MinValue;

		public string SourceText
		{
			get { return sourceText; }
			set { 
				sourceText = value;
				UpdateLocalizedText();
			}
		}

        public string LocalizedText { get; private set; }

        public bool RTL { get; private set; }

        public bool ArabicNumbers { get; private set; }

		protected void Start()
		{
			if(lastTextUpdate == DateTime.MinValue)
			{
				UpdateLocalizedText();
			}
		}
		
		protected void Update()
		{
			// Refreshes once per localization change: lastTextUpdate is set to the current time,
			// so later frames skip the refresh until the change timestamp moves past it again.
			if (DateTime.Compare(Localization.LastLocalizationChange, lastTextUpdate) > 0)
			{
				lastTextUpdate = DateTime.Now;
				UpdateLocalizedText();
			}
		}

		private void UpdateLocalizedText()
		{
			string text = Localization.LT(sourceText, IsMultiLine);

			// Read control points
			previousRtl = RTL;
			RTL = Localization.IsRTL();
			ArabicNumbers = Localization.IsArabicNumbers();

			// Alignment is only touched when the direction flips. Because previousRtl starts
			// false, a left-to-right text never calls ResetRtlAlignment on its first refresh.
			if (previousRtl != RTL)
			{
				if (RTL) SetRtlAlignment();
				else ResetRtlAlignment();
			}

			// Parse text
			List<NodeData> data = TextTransformer2.ParseText(text);

			if (RTL)
			{
				Font font;
				FontStyle fontStyle;
				int fontSize;
				float lineSpacing;
				GetFontParameters(out font, out fontStyle, out fontSize, out lineSpacing);
				// The measurement parameters must be set before AutoWrapNodes, which wraps to the
				// text area width. Wrapping runs on the nodes as parsed, before FlipNodes reverses
				// them.
				TextNodeAutoWrapper.SetMeasurementParameters(font, fontStyle, fontSize, lineSpacing);
				data = TextNodeAutoWrapper.AutoWrapNodes(data, GetTextAreaSize().x);
				data = TextTransformer2.FlipNodes(data);
			}

			text = TextTransformer2.ReconstructText(data);

			text = ArabicTextSupport.ContextualizeCharacters(text);

			if (RTL || ArabicNumbers)
			{
				text = ArabicTextSupport.ConvertNumbers(text, false, ArabicNumbers);
			}

			this.LocalizedText = text;
			LocalizedTextUpdate(this.LocalizedText);
		}

		protected abstract void LocalizedTextUpdate(string newText);
		protected abstract void SetRtlAlignment();
		protected abstract void ResetRtlAlignment();
		protected abstract void GetFontParameters(out UnityEngine.Font font, 
			out UnityEngine.FontStyle fontStyle, out int fontSize, out float lineSpacing);
		protected abstract Vector2 GetTextAreaSize();
		protected abstract bool WrappingEnabled();
	}
}
