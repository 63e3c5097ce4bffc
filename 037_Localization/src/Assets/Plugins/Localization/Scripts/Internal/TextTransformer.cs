/*
 * Turns rich text into Tag, Text and NewLine nodes, rearranges them for right-to-left display, and
 * rebuilds a string. Callers run ParseText(string), then FlipNodes, then ReconstructText. A
 * Tokenizer cursor walks the input, and each sub-parser starts at the current character and leaves
 * the cursor after its token. Text tokens are split where the script switches between Arabic and
 * Latin. FlipNodes nests the nodes by their tags, then calls RegroupNestedNewLine and
 * ReverseChildren before flattening.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Localization.Internal
{
	/// <summary>
	/// A utility class that helps sort out the tricky part of text going right to left.
	/// </summary>
	internal class TextTransformer2
	{
		private const char TagStartCharacter = '<';
		private const char TagEndCharacter = '>';
		private const char TagTerminatorCharacter = '/';
		private const char LineEndCharacter = '\n';
		private const char CarriageReturnCharacter = '\r';

		/// <summary>
		/// Cursor over a string. CurrentCharacter and GetNextCharacter throw past the end, so
		/// callers check HasReachedEnd first.
		/// </summary>
		private class Tokenizer
		{
			private int scanLocation;
			private string text;

			public int ScanLocation
			{
				get { return scanLocation; }
			}

			public string Text
			{
				get { return text; }
			}

			public char CurrentCharacter
			{
				get { return text[scanLocation]; }
			}

			public Tokenizer (string text)
			{
				scanLocation = 0;
				this.text = text;
			}

			public char GetNextCharacter()
			{
				return text[scanLocation++];
			}

			public bool HasReachedEnd()
			{
				return scanLocation >= text.Length;
			}

			public void RevertToPosition(int position)
			{
				scanLocation = position;
			}
			
			/// <summary>
			/// Adds the offset to the position, so -1 steps back one character.
			/// </summary>
			public void RevertRelativePosition(int offset)
			{
				scanLocation += offset;
			}
			
			public string GetSubstring(int start, int end)
			{
				// End is exclusive. For example, GetSubstring(2, 5) returns three characters
				// starting at 2.
				int length = end - start;
				return text.Substring(start, length);
			}
			
			/// <summary>
			/// Moves tokenizer to the end of the first occurence of the given character.
			/// </summary>
			/// <returns>Whether successful or not</returns>
			/// <param name="character">character to find</param>
			public bool MoveToNextOccurrence(char character)
			{
				bool found = false;

				// On failure the cursor is left at text.Length and the method returns false.
				while (scanLocation < text.Length)
				{
					found = text[scanLocation++] == character;
					if (found) break;
				}

				return found;
			}
		}

		private static Tag ParseTag(Tokenizer tokenizer)
		{
			if (tokenizer.CurrentCharacter != TagStartCharacter) return null;

			// scanning until corresponding end
			int tagTokenStart = tokenizer.ScanLocation;
			// With no closing '>', the cursor is rewound and null is returned, so the caller reads
			// the '<' as text.
			if (!tokenizer.MoveToNextOccurrence(TagEndCharacter))
			{
				tokenizer.RevertToPosition(tagTokenStart);
				return null;
			}

			bool isEnd = false;
			int tagTokenEnd = tokenizer.ScanLocation;
			// The tag text keeps both brackets. For "</b>", tagText[1] is '/', so the tag is an
			// end tag.
			string tagText = tokenizer.GetSubstring(tagTokenStart, tagTokenEnd);

			if (tagText.Length > 1)
				isEnd = tagText[1] == TagTerminatorCharacter;

			Tag t = new Tag(tagText, isEnd);
			return t;
		}

		/// <summary>
		/// Takes the '\n', plus a directly following '\r' ("\n\r"). Any other next character is
		/// stepped back over.
		/// </summary>
		private static NewLine ParseNewLine(Tokenizer tokenizer)
		{
			int startLocation = tokenizer.ScanLocation;
			char c = tokenizer.GetNextCharacter();

			if (!tokenizer.HasReachedEnd())
			{
				char nextC = tokenizer.GetNextCharacter();

				if(nextC != CarriageReturnCharacter)
				{
					tokenizer.RevertRelativePosition(-1);
				}
			}

			int tokenEnd = tokenizer.ScanLocation;
			string newLineSequence = tokenizer.GetSubstring(startLocation, tokenEnd);
			
			NewLine n = new NewLine(newLineSequence);
			return n;
		}

		private static bool IsSpaceCharacter(char character)
		{
			return char.IsWhiteSpace(character);
		}

		private static bool IsTextCharacter(char character)
		{
			// Only '<', '>' and '\n' end a text token. '\r' and all other characters count as
			// text.
			return character != TagStartCharacter && character != TagEndCharacter &&
					character != LineEndCharacter;
		}

		/// <summary>
		/// ASCII digits and letters, plus the range U+00C0 to U+00FF, which the two ranges cover
		/// together.
		/// </summary>
		private static bool IsLatinCharacter(char character)
		{
			return
				(character >= '0' && character <= '9') ||
				(character >= 'A' && character <= 'Z') ||
				(character >= 'a' && character <= 'z') ||
				(character >= '\u00C0' && character <= '\u00F7') ||
				(character >= '\u00F8' && character <= '\u00FF');
		}
		
		private static Text ParseText(Tokenizer tokenizer)
		{
			int startLocation = tokenizer.ScanLocation;
			int tokenEnd;
			
			// Looks ahead without moving the cursor. The first Arabic character sets right-to-left
			// (true), the first Latin one sets false, and with neither the value stays false.
			bool isDirectionOffset = false;
			for (int index = tokenizer.ScanLocation; index < tokenizer.Text.Length; index ++)
			{
				char character = tokenizer.Text[index];
				if (ArabicTextSupport.IsArabicCharacter(character))
				{
					isDirectionOffset = true;
					break;
				} 
				else 
				{
					if (IsLatinCharacter(character))
					{
						isDirectionOffset = false;
						break;
					}
				}
			}
			
			// The token ends after a whitespace if the opposite script appears later. For "abc
			// ابج", the cut lands after the space. For Arabic followed by " def", the offset -1
			// puts the space in the next token.
			bool isMatching, canBreak;
			int lastCanBreakIndex;
			isMatching = canBreak = false;
			lastCanBreakIndex = 0;
			
			while(!tokenizer.HasReachedEnd())
			{
				char character = tokenizer.GetNextCharacter();

				if (IsSpaceCharacter(character))
				{
					lastCanBreakIndex = tokenizer.ScanLocation;
					canBreak = true;
				}
				
				if (isDirectionOffset)
				{
					if (IsLatinCharacter(character))
					{
						isMatching = true;
					}
					else if (ArabicTextSupport.IsArabicCharacter(character))
					{
						isMatching = false;
						canBreak = false;
					}
				}
				else
				{
					if (!isDirectionOffset)
					{
						if (ArabicTextSupport.IsArabicCharacter(character)) 
						{
							isMatching = true;
						}
						else if (IsLatinCharacter(character))
						{
							isMatching = false;
							canBreak = false;
						}
					}
				}
				
				if (isMatching && canBreak)
				{
					int offset = isDirectionOffset ? -1 : 0;
					tokenizer.RevertToPosition(lastCanBreakIndex + offset);
					break;
				}
				
				// The token ends at '<', '>' or '\n', which is handed back for the next parse.
				// When that character is the token's first, it is kept, so an unmatched '<'
				// becomes one-character text.
				if (!IsTextCharacter(character))
				{
					if (tokenizer.ScanLocation - 1 > startLocation)
						tokenizer.RevertRelativePosition(-1);
					break;
				}
			}
			
			tokenEnd = tokenizer.ScanLocation;
			string textOnly = tokenizer.GetSubstring(startLocation, tokenEnd);
			Text text = new Text(textOnly, isDirectionOffset);
			return text;
		}

		/// <summary>
		/// An opening tag adds a child node with the tag as Left and descends into it. An end tag
		/// ascends. Text and NewLine nodes become children of the current node. For example,
		/// "&lt;b&gt;hi&lt;/b&gt;" gives one node with Left &lt;b&gt;, child "hi" and Right
		/// &lt;/b&gt;.
		/// </summary>
		private static NodeHierarchy CreateHierarchyFromNodes(List<NodeData> nodeData)
		{
			NodeHierarchy parentHierarchy = new NodeHierarchy();

			for (int index = 0; index < nodeData.Count; index++)
			{
				Type type = nodeData[index].GetType();

				if (type == typeof(Tag)) 
				{
					Tag tag = nodeData[index] as Tag;

					if (tag.IsEnd)
					{
						// Deal with differently if first node is made an end with no left branch
						if (parentHierarchy.Right == null)
						{
							parentHierarchy.Right = tag;
						}
						
						parentHierarchy = parentHierarchy.Parent;
					}
					else
					{
						var newNode = new NodeHierarchy();
						newNode.Left = tag;

						parentHierarchy.AddChild(newNode);
						parentHierarchy = newNode;
					}
				}
				else if (type == typeof(Text))
				{
					parentHierarchy.AddChild(nodeData[index]);
				}
				else if (type == typeof(NewLine))
				{
					parentHierarchy.AddChild(nodeData[index]);
				}
			}

			return parentHierarchy;
		}

		public static List<NodeData> ParseText(string input)
		{
			// replace literal "\n" and "\r" sequences with characters
			input = input.Replace("\\n", "\n").Replace("\\r", "\r");
			
			Tokenizer tokenizer = new Tokenizer(input);
			List<NodeData> nodeData = new List<NodeData>();

			// Each case steps back one character so that the sub-parser starts on the character
			// just read.
			while (!tokenizer.HasReachedEnd())
			{
				char c = tokenizer.GetNextCharacter();
				
				switch (c)
				{
				case TagStartCharacter:
					tokenizer.RevertRelativePosition(-1);
					Tag tag = ParseTag(tokenizer);
					
					if (tag != null) 
					{
						nodeData.Add(tag);
					}
					else
					{
						// A '<' that doesn't form a tag is parsed as text.
						nodeData.Add(ParseText(tokenizer));
					}
					break;
					
				case LineEndCharacter:
					tokenizer.RevertRelativePosition(-1);
					NewLine newLine = ParseNewLine(tokenizer);
					
					if (newLine != null) 
					{
						nodeData.Add(newLine);
					}
					break;
					
				default:
					tokenizer.RevertRelativePosition(-1);
					Text text = ParseText(tokenizer);
					
					if (text != null) 
					{
						nodeData.Add(text);
					}
					break;
				}
			}

			return nodeData;
		}

		public static List<NodeData> FlipNodes(List<NodeData> nodes)
		{
			// The nodes are nested first, then regrouped and reversed, then flattened back into a
			// list.
			NodeHierarchy nodeHierarchyParent = CreateHierarchyFromNodes(nodes);
			nodeHierarchyParent.RegroupNestedNewLine();
			nodeHierarchyParent.ReverseChildren();

			return nodeHierarchyParent.Flatten();
		}

		public static string ReconstructText(List<NodeData> nodes)
		{
			var builder = new StringBuilder();

			// The result is each node's ToString, joined in list order.
			for (int index = 0; index < nodes.Count; index ++)
				builder.Append(nodes[index].ToString());

			return builder.ToString();
		}
	}
}
