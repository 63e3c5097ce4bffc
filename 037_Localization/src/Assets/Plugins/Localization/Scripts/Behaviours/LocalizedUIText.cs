/*
 * Shows localized strings in a Unity UI Text as a LocalizedTextBehaviour subclass. It fills the
 * base class's hooks: it assigns text, mirrors left anchors to right for right-to-left languages
 * and restores the saved alignment, and reports font settings, rect size and wrap mode. Its
 * private helpers lay text out with TextGenerator using shared overflow settings, so that measured
 * extents show the unwrapped size. AutoWrapText uses these measurements to break lines at
 * whitespace. Awake must run first, because it creates the generators and finds the Text component
 * that every other member reads.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Localization.Behaviours
{
	/// <summary>
	/// A UI Text component that displays localized text.
	/// </summary>
	[AddComponentMenu("Localization/Localized UI Text")]
	internal class LocalizedUIText : LocalizedTextBehaviour
	{
		/// <summary>
		/// Found in Awake. LocalizedTextUpdate checks it for null, but the alignment, font and
		/// measurement members use it without a check.
		/// </summary>
		protected UnityEngine.UI.Text uiText = null;
		/// <summary>
		/// Saved by SetRtlAlignment and restored by ResetRtlAlignment. The LowerLeft default is
		/// applied only if a reset comes before any set.
		/// </summary>
		protected TextAnchor alignmentBeforeRtl = TextAnchor.LowerLeft;
		private TextGenerator lineHeightMeasureGenerator = null;
		private TextGenerator textExtentsMeasureGenerator = null;
		/// <summary>
		/// One settings struct reused by every measurement. GetSettingsForMeasurement overwrites
		/// its fields on each call and returns a copy.
		/// </summary>
		private TextGenerationSettings textMeasurementSettings;
		private char[] NewLineSeparators = new char[] { '\n' };
		private static string LineHeightMeasurementString = "Line Height Measurement";
		
		/// <summary>
		/// Creates the generators and settings that the measuring helpers below rely on.
		/// </summary>
		protected void Awake()
		{
			uiText = GetComponent<UnityEngine.UI.Text>();
			textMeasurementSettings = new TextGenerationSettings();
			lineHeightMeasureGenerator = new TextGenerator();
			textExtentsMeasureGenerator = new TextGenerator();
		}
		
		protected override void LocalizedTextUpdate(string newText)
		{
			// The text is assigned only when it differs from the current one.
			if (uiText != null && uiText.text != newText)
				uiText.text = newText;
		}
		
		protected override void SetRtlAlignment()
		{
			// Saved before the switch, so a reset also restores alignments that the switch left
			// unchanged.
			alignmentBeforeRtl = uiText.alignment;
			
			// Only the three left anchors are mirrored. Center and right anchors stay as they are.
			switch (uiText.alignment)
			{
			case TextAnchor.UpperLeft:
				uiText.alignment = TextAnchor.UpperRight;
				break;
				
			case TextAnchor.MiddleLeft:
				uiText.alignment = TextAnchor.MiddleRight;
				break;
				
			case TextAnchor.LowerLeft:
				uiText.alignment = TextAnchor.LowerRight;
				break;
			}
		}
		
		protected override void ResetRtlAlignment()
		{
			uiText.alignment = alignmentBeforeRtl;
		}
		
		private TextGenerationSettings GetSettingsForMeasurement(int fontSize)
		{
			textMeasurementSettings.font = uiText.font;
			textMeasurementSettings.fontSize = fontSize;
			textMeasurementSettings.fontStyle = uiText.fontStyle;
			textMeasurementSettings.lineSpacing = uiText.lineSpacing;
			// Both overflow modes stop the generator from wrapping, so rectExtents gives the
			// natural single-line widths.
			textMeasurementSettings.verticalOverflow = VerticalWrapMode.Overflow;
			textMeasurementSettings.horizontalOverflow = HorizontalWrapMode.Overflow;
			textMeasurementSettings.updateBounds = true;
			
			return textMeasurementSettings;
		}
		
		private float GetLineHeight(int fontSize)
		{
			float lineHeight = 0f;
			TextGenerationSettings settings = GetSettingsForMeasurement(fontSize);
			
			lineHeightMeasureGenerator.Populate(LineHeightMeasurementString, settings);
			
			UILineInfo[] tempLines = lineHeightMeasureGenerator.GetLinesArray();
			
			if (tempLines != null && tempLines.Length > 0)
			{
				lineHeight = tempLines[0].height;
			}
			else
			{
				// Fallback used when the generator gives no lines. For example, fontSize 20 with
				// lineSpacing 1.2 gives 24.
				lineHeight = fontSize * uiText.lineSpacing;
			}
			
			return lineHeight;
		}
		
		private float MeasureLineWidth(string line, int fontSize, TextGenerationSettings generatorSettings)
		{
			float width = 0f;

			textExtentsMeasureGenerator.Populate(line, generatorSettings);
			width = textExtentsMeasureGenerator.rectExtents.width;
			
			return width;
		}
		
		private float GetCharacterWidth(char character, int fontSize)
		{
			float characterWidth = 0f;
			
			// Control characters such as '\n', and glyphs the font can't describe, count as zero
			// width.
			if (!char.IsControl(character))
			{
				CharacterInfo characterInfo;
				
				if (uiText.font.GetCharacterInfo(character, out characterInfo, fontSize, uiText.fontStyle))
				{
					characterWidth = characterInfo.advance;
				}
			}
			
			return characterWidth;
		}
		
		private bool IsLineEnding(char character)
		{
			return character == '\n';
		}

		private string AutoWrapText(string text, int fontSize, float maxWidth)
		{
			// Loads the glyphs into the font texture before any measuring.
			uiText.font.RequestCharactersInTexture(text, fontSize, uiText.fontStyle);

			// Splits on '\n' only. The loop below then removes a trailing '\r', so "\r\n" endings
			// leave no stray '\r'.
			var lines =
				new System.Collections.Generic.List<string>(text.Split(NewLineSeparators, System.StringSplitOptions.None));

			for(int line = 0; line < lines.Count; line ++)
			{
				var trimmedLine = lines[line];
				var lineSize = trimmedLine.Length;

				if(lineSize > 0)
				{
					if(trimmedLine[lineSize - 1] == '\r')
						lines[line] = trimmedLine.Remove(lineSize - 1);
				}
			}
			
			TextGenerationSettings generatorSettings = GetSettingsForMeasurement(fontSize);
			System.Text.StringBuilder wordsNewLines = new System.Text.StringBuilder(text.Length);
			
			for (int line = 0; line < lines.Count; line++)
			{
				string currentLine = lines[line];
				int wrappedLineWhiteSpace = 0;
				
				bool couldNotWrap = false;
				
				// Each pass cuts the candidate at its last whitespace beyond index 0. It stops
				// once the text fits, or when no whitespace is left or one character remains
				// (couldNotWrap).
				while (MeasureLineWidth(currentLine, fontSize, generatorSettings) > maxWidth && !couldNotWrap)
				{
					couldNotWrap = currentLine.Length <= 1;
					for (int tempCharIndex = currentLine.Length - 1; tempCharIndex > 0; tempCharIndex--)
					{
						if (char.IsWhiteSpace(currentLine[tempCharIndex]))
						{
							currentLine = currentLine.Substring(0, tempCharIndex);
							wrappedLineWhiteSpace = tempCharIndex;
							break;
						}
						else
						{
							if (tempCharIndex == 1)
								couldNotWrap = true;
						}
					}
				}
				
				// A nonzero value is the cut index, and index 0 is never chosen. The remainder is
				// inserted as the next line and goes through the same check. For example, "aa bb"
				// cut at 2 appends "aa" and queues " bb" with its leading space.
				if (wrappedLineWhiteSpace != 0)
				{
					string wrappedLine = currentLine.Substring(0, wrappedLineWhiteSpace);
					wordsNewLines.Append(wrappedLine);
					wordsNewLines.Append('\n');
					
					// add the remaining text to the lines
					string restOfLine = lines[line].Substring(wrappedLineWhiteSpace, 
						lines[line].Length - wrappedLineWhiteSpace);
					lines.Insert(line + 1, restOfLine);
				}
				else
				{
					wordsNewLines.Append(currentLine);
					wordsNewLines.Append('\n');
				}
			}
			
			// Every line, the last one included, ends with '\n'.
			return wordsNewLines.ToString();
		}

		/// <summary>
		/// Measures the whole text with the non-wrapping settings and returns its width and height.
		/// </summary>
		private Vector2 MeasureAutoWrapText(string text, int fontSize)
		{
			TextGenerationSettings generatorSettings = GetSettingsForMeasurement(fontSize);

			textExtentsMeasureGenerator.Populate(text, generatorSettings);
			float width = textExtentsMeasureGenerator.rectExtents.width;
			float height = textExtentsMeasureGenerator.rectExtents.height;

			return new Vector2(width, height);
		}

		protected override void GetFontParameters(out Font font, out FontStyle fontStyle, out int fontSize, out float lineSpacing)
		{
			font = uiText.font;
			fontStyle = uiText.fontStyle;
			fontSize = uiText.fontSize;
			lineSpacing = uiText.lineSpacing;
		}

		protected override Vector2 GetTextAreaSize()
		{
			float width = uiText.rectTransform.rect.width;
			float height = uiText.rectTransform.rect.height;

			return new Vector2(width, height);
		}

		protected override bool WrappingEnabled()
		{
			// Wrapping counts as enabled only in Wrap mode; Overflow returns false.
			return uiText.horizontalOverflow == HorizontalWrapMode.Wrap;
		}
	}
}
