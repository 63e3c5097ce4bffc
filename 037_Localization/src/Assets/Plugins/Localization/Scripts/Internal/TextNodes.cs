/*
 * Node types that hold pieces of parsed text: tags with an end flag, newlines, text runs that can
 * print reversed, and hierarchies that wrap child nodes between optional left and right nodes.
 * NodeHierarchy can reverse its child order within runs separated by NewLine nodes, split itself
 * at nested newlines into per-line copies that keep its left and right nodes, and flatten or
 * render its subtree. StringUtility flips strings line by line. TextNodeAutoWrapper measures Text
 * nodes with a shared Unity TextGenerator and inserts NewLine nodes wherever a line exceeds a
 * width. SetMeasurementParameters must set a font before any measurement runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Localization.Internal
{
    /// <summary>
    /// Datatype for parsing string components.
    /// </summary>
    internal class Tag : NodeData
    {
        private string data;
        private bool isEnd;

        public string Data
        {
            get { return data; }
        }

        public bool IsEnd
        {
            get { return isEnd; }
        }

        public Tag(string data, bool isEnd)
        {
            this.data = data;
            this.isEnd = isEnd;
        }

        public override string ToString()
        {
            return data;
        }
    }

    /// <summary>
    /// Specialty class for breaking text layout into rich text elements.
    /// </summary>
    internal class NewLine : NodeData
    {
        private string data;

        public string Data
        {
            get { return data; }
        }

        public NewLine(string data)
        {
            this.data = data;
        }

        /// <summary>
        /// Returns the stored string unchanged, so the text written out is whatever was passed in,
        /// such as the "\n" that AutoWrapNodes inserts.
        /// </summary>
        public override string ToString()
        {
            return data;
        }
    }

    /// <summary>
    /// Specialty class for breaking text layout into rich text elements.
    /// </summary>
    internal class Text : NodeData
    {
        private string data;
        private string reversed;
        private bool rtl;

        public string Data
        {
            get { return data; }
        }

        public bool RTL
        {
            get { return rtl; }
        }

        /// <summary>
        /// The reversed copy is built once by inserting each character at the front. For example,
        /// "abc" becomes "a", then "ba", then "cba".
        /// </summary>
        public Text(string data, bool rtl)
        {
            this.data = data;
            StringBuilder r = new StringBuilder(data.Length);
            for (int i = 0; i < data.Length; ++i)
            {
                r.Insert(0, data[i]);
            }
            reversed = r.ToString();
            this.rtl = rtl;
        }

        /// <summary>
        /// RTL nodes render reversed, while Data keeps the source order. AutoWrapNodes measures
        /// ToString(), and FindSuitableWrapLocation measures and indexes Data.
        /// </summary>
        public override string ToString()
        {
            string result = rtl ? reversed : data;
            return result; 
        }
    }

    /// <summary>
    /// Parsing helper class.
    /// </summary>
    internal class NodeHierarchy : NodeData
    {
        /// <summary>
        /// Left and right are optional nodes that Flatten and ToString emit before and after the
        /// children. RegroupNestedNewLine copies them onto every per-line piece it creates.
        /// </summary>
        private NodeData left = null;
        private NodeData right = null;
        private List<NodeData> children = null;

        public NodeData Left
        {
            get { return left; }
            set { left = value; }
        }

        public NodeData Right
        {
            get { return right; }
            set { right = value; }
        }

        public NodeHierarchy()
        {
            children = new List<NodeData>();
        }

        /// <summary>
        /// Only this path sets Parent. The pieces that RegroupNestedNewLine builds fill children
        /// directly, so their Parent is not reassigned.
        /// </summary>
        public void AddChild(NodeData node)
        {
            node.Parent = this;
            children.Add(node);
        }

        /// <summary>
        /// Returns a new list holding nodes[end] down to nodes[start], with end inclusive. For
        /// example, start 2 and end 4 give nodes 4, 3, 2.
        /// </summary>
        private List<NodeData> ReverseRange(List<NodeData> nodes, int start, int end)
        {
            int length = end - start + 1;
            List<NodeData> replacement = new List<NodeData>(length);
            for (int i = 0; i < length; ++i)
            {
                int k = end - i;
                replacement.Add(nodes[k]);
            }
            return replacement;
        }

        /// <summary>
        /// Reverses each run of children bounded by NewLine nodes and leaves the NewLines where
        /// they are. For example, [A, B, NL, C, D] becomes [B, A, NL, D, C]. Every nested hierarchy
        /// also reverses its own children.
        /// </summary>
        public void ReverseChildren()
        {
            List<NodeData> reversedChildren = new List<NodeData>(children.Count);

            for (int i = 0; i < children.Count; ++i)
            {
                int currentChunkIndex = i;
                int currentRunIndex = i;
                for (int j = i; j < children.Count; ++j)
                {
                    // A NewLine ends the current run. If children[i] is itself a NewLine, the run
                    // has length 1 and the NewLine is copied through unchanged.
                    if (children[j].GetType() == typeof(NewLine))
                    {
                        break;
                    }
                    else if (children[j].GetType() == typeof(NodeHierarchy))
                    {
                        // Nested hierarchies are reversed during the scan, so each one is reversed
                        // exactly once, whether it sits in a longer run or alone.
                        NodeHierarchy n = children[j] as NodeHierarchy;
                        n.ReverseChildren();
                    }

                    currentRunIndex = j;
                }

                int chunkLength = currentRunIndex - currentChunkIndex + 1;
                if (chunkLength > 1)
                {
                    reversedChildren.AddRange(ReverseRange(children, currentChunkIndex, currentRunIndex));
                    // The loop's ++i then lands on the NewLine that ended the run, which the next
                    // pass copies as a run of length 1.
                    i = currentRunIndex;
                }
                else
                {
                    reversedChildren.Add(children[i]);
                }
            }

            children = reversedChildren;
        }

        /// <summary>
        /// Splits this hierarchy at every NewLine, including NewLines inside nested hierarchies,
        /// and returns alternating per-line hierarchies and NewLine nodes. For example, children
        /// [T1, NL, T2] with left &lt;b&gt; and right &lt;/b&gt; return [H(&lt;b&gt; T1
        /// &lt;/b&gt;), NL, H(&lt;b&gt; T2 &lt;/b&gt;)]. An empty hierarchy returns an empty list.
        /// </summary>
        public List<NodeData> RegroupNestedNewLine()
        {
            List<NodeData> result = new List<NodeData>();

            int lastNonNewLineIndex = 0;
            for (int i = 0; i < children.Count; ++i)
            {
                Type nodeType = children[i].GetType();

                if (nodeType == typeof (NodeHierarchy))
                {
                    // The nested hierarchy is replaced in place by its own split pieces. Its
                    // NewLines then sit at this level, and the following iterations treat them as
                    // split points here.
                    List<NodeData> nested = (children[i] as NodeHierarchy).RegroupNestedNewLine();
                    children.RemoveAt(i);
                    children.InsertRange(i, nested.ToArray());
                    if (nested.Count == 0)
                    {
                        // A nested hierarchy with no children leaves nothing at index i. Stepping
                        // back makes the loop revisit the same index, which now holds the next
                        // child.
                        --i;
                        continue;
                    }
                    // The first inserted piece decides this iteration's type. A piece that is a
                    // NodeHierarchy is not split again, because its lines were already separated.
                    nodeType = children[i].GetType();
                }

                if (nodeType == typeof (NewLine))
                {
                    List<NodeData> hierarchyList = new List<NodeData>();
                    for (int j = lastNonNewLineIndex; j < i; ++j)
                    {
                        hierarchyList.Add(children[j]);
                    }

                    // Consecutive NewLines produce no empty hierarchy between them.
                    if (hierarchyList.Count > 0)
                    {
                        NodeHierarchy newHierarchy = new NodeHierarchy();
                        newHierarchy.left = left;
                        newHierarchy.right = right;
                        newHierarchy.children.AddRange(hierarchyList);
                        result.Add(newHierarchy);
                    }
                    result.Add(children[i]);

                    lastNonNewLineIndex = i + 1;
                }
            }

            // Add everything else after the final NewLine in a hierarchy
            if (lastNonNewLineIndex < children.Count)
            {
                NodeHierarchy finalHierarchy = new NodeHierarchy();
                finalHierarchy.left = left;
                finalHierarchy.right = right;
                for (int i = lastNonNewLineIndex; i < children.Count; ++i)
                {
                    finalHierarchy.children.Add(children[i]);
                }
                result.Add(finalHierarchy);
            }

            return result;
        }

        /// <summary>
        /// Performs a depth-first walk that outputs left, then the children (expanding nested
        /// hierarchies), then right. NodeHierarchy objects never appear in the result, only their
        /// leaves and wrappers.
        /// </summary>
        public List<NodeData> Flatten()
        {
            List<NodeData> result = new List<NodeData>();

            if (left != null) result.Add(left);

            for (int i = 0; i < children.Count; ++i)
            {
                Type nodeType = children[i].GetType();
                if (nodeType == typeof (NodeHierarchy))
                {
                    NodeHierarchy nested = children[i] as NodeHierarchy;
                    result.AddRange(nested.Flatten());
                }
                else
                {
                    result.Add(children[i]);
                }
            }

            if (right != null) result.Add(right);

            return result;
        }

        /// <summary>
        /// Concatenates left, the children and right. Text children render reversed when RTL, and
        /// nested hierarchies render recursively.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            if (left != null) result.Append(left.ToString());
            for (int i = 0; i < children.Count; ++i)
            {
                result.Append(children[i].ToString());
            }
            if (right != null) result.Append(right.ToString());

            return result.ToString();
        }
    }

    internal class StringUtility
    {
        /// <summary>
        /// A null input throws at input.Length, and an empty string is returned as is.
        /// </summary>
        public static string FlipString(string input)
        {
            if (input.Length == 0) return input;

            StringBuilder result = new StringBuilder(input.Length);
            for (int i = input.Length - 1; i >= 0; --i)
            {
                result.Append(input[i]); //  a, b, c, d --> d, c, b, a
            }
            return result.ToString();
        }

        /// <summary>
        /// Reverses each line separately and keeps every '\n' in its position. For example,
        /// "ab\ncd" becomes "ba\ndc". Only '\n' splits lines, so in "ab\r\ncd" the first line
        /// "ab\r" flips to "\rba".
        /// </summary>
        public static string FlipText(string input)
        {
            // Turns the two-character sequences backslash-n and backslash-r from source strings
            // into real newline and carriage-return characters before splitting.
            input = input.Replace("\\n", "\n").Replace("\\r", "\r");

            string result = "";

            int start = 0;
            int current = 0;
            while (start < input.Length)
            {
                while (current < input.Length && input[current] != '\n') ++current;

                int length = current - start;
                if (length > 0)
                {
                    // The newline that ended the line is appended after the flipped text. A final
                    // line with no newline gets only the flipped text.
                    if (current < input.Length && input[current] == '\n')
                    {
                        string section = input.Substring(start, length);
                        result += FlipString(section) + input[current];
                    }
                    else
                    {
                        string section = input.Substring(start, length);
                        result += FlipString(section);
                    }

                }
                else if (current < input.Length)
                {
                    // An empty line, such as the second newline in "\n\nx", contributes just its
                    // newline character.
                    result += input[current];
                }

                // Skips past the newline. Text ending in '\n' stops here because start then equals
                // the length.
                start = current = current + 1;
            }

            return result;
        }
    }

    internal class TextNodeAutoWrapper
    {
        /// <summary>
        /// The settings and generator are static and shared by every call, so the measurement
        /// parameters apply to all wrapping until they are set again.
        /// </summary>
        private static TextGenerationSettings generatorSettings = new TextGenerationSettings();
        private static TextGenerator textMeasurementGenerator = new TextGenerator();

        public static void SetMeasurementParameters(Font font, FontStyle fontStyle, int fontSize, float lineSpacing)
        {
            generatorSettings.font = font;
            generatorSettings.fontSize = fontSize;
            generatorSettings.fontStyle = fontStyle;
            generatorSettings.lineSpacing = lineSpacing;
            // Overflow in both directions stops the generator from wrapping or clipping, so the
            // measured extent is the full unwrapped line width.
            generatorSettings.verticalOverflow = VerticalWrapMode.Overflow;
            generatorSettings.horizontalOverflow = HorizontalWrapMode.Overflow;
            // Bounds updating makes Populate fill rectExtents, which MeasureLineWidth reads.
            generatorSettings.updateBounds = true;
        }

        private static float MeasureLineWidth(string line)
        {
            float result = 0f;

            // Requesting the characters first puts the glyphs into a dynamic font's texture so
            // Populate can lay them out. This line throws if SetMeasurementParameters has not
            // supplied a font.
            generatorSettings.font.RequestCharactersInTexture(line);
            textMeasurementGenerator.Populate(line, generatorSettings);
            result = textMeasurementGenerator.rectExtents.width;

            return result;
        }

        /// <summary>
        /// Looks for a whitespace character, within the Text nodes from nodeBegin to nodeEnd
        /// inclusive, where breaking leaves a line no wider than maxWidth. It returns the node
        /// index and the character index of that whitespace. Non-Text nodes add no width.
        /// </summary>
        private static bool FindSuitableWrapLocation(List<NodeData> nodes, int nodeBegin, int nodeEnd, float maxWidth, out int nodeIndex, out int characterIndex)
        {
            nodeIndex = 0;
            characterIndex = 0;

            StringBuilder lineMeasure = new StringBuilder();
            int wordStartNodeIndex = 0;
            for (int i = nodeBegin; i <= nodeEnd; ++i)
            {
                Type nodeType = nodes[i].GetType();

                if (nodeType != typeof (Text))
                {
                    continue;
                }

                // Data is appended in node order. The backward pass below relies on this, because
                // it trims currentLine character by character in step with the same nodes.
                lineMeasure.Append((nodes[i] as Text).Data);

                float lineWidth = MeasureLineWidth(lineMeasure.ToString());
                if (lineWidth > maxWidth)
                {
                    // The node whose text first pushes the prefix past maxWidth is where the
                    // backward whitespace search starts.
                    wordStartNodeIndex = i; // back to here, but we'll iterate backwards to find whitespace
                    break;
                }
            }

            // For example, with Text("hello ") and Text("world") where only "hello" fits, the
            // prefix "hello world" overflows at node 1. Trimming "world" finds no space, then
            // trimming node 0's space leaves "hello", which fits, giving node 0, character 5.
            string currentLine = lineMeasure.ToString();
            bool foundInjectPosition = false;

            // Iterate backwards from the word segment we exceeded the width with to find whitespace to break on. Build the new line string as we go to find the correct position.
            for (int i = wordStartNodeIndex; i >= nodeBegin && !foundInjectPosition; --i)
            {
                Type nodeType = nodes[i].GetType();

                if (nodeType != typeof (Text))
                {
                    continue;
                }

                string nodeString = (nodes[i] as Text).Data;

                int j = nodeString.Length;
                while (j > 0)
                {
                    // Index at the last element
                    int k = j - 1;

                    // Cull the last character
                    currentLine = currentLine.Remove(currentLine.Length - 1, 1);
                    // Decrement j for while condition and indexing purpose.
                    --j;

                    char checkChar = nodeString[k];
                    // The whitespace itself has already been trimmed, so the width tested is the
                    // line that would end just before the break.
                    if (char.IsWhiteSpace(checkChar))
                    {
                        float lineWidth = MeasureLineWidth(currentLine);
                        if (lineWidth <= maxWidth)
                        {
                            nodeIndex = i;
                            characterIndex = k;

                            // Break out of all loops... don't need any more!
                            foundInjectPosition = true;
                            break;
                        }
                    }
                }
            }

            return foundInjectPosition;
        }

        /// <summary>
        /// Walks the nodes line by line, using NewLine nodes and the last node as line ends. Each
        /// overlong line is split at a suitable whitespace by inserting a NewLine, and the
        /// remainder is measured again. The list passed in is modified in place and returned.
        /// </summary>
        public static List<NodeData> AutoWrapNodes(List<NodeData> nodes, float maxWidth)
        {
            StringBuilder lineMeasure = new StringBuilder();
            int lineBegin = 0;

            for (int i = 0; i < nodes.Count; ++i)
            {
                Type nodeType = nodes[i].GetType();

                // Append this element
                if (nodeType == typeof (Text))
                {
                    lineMeasure.Append(nodes[i].ToString());
                }

                // When we reach a newline or the last element of the array, calculate the line width.
                if (nodeType == typeof (NewLine) || i == (nodes.Count - 1))
                {
                    // A trailing non-Text node still ends the line because of the i == Count - 1
                    // check.
                    float lineWidth = MeasureLineWidth(lineMeasure.ToString());

                    if (lineWidth > maxWidth)
                    {
                        int newLineIndex = 0, characterIndex = 0;
                        if (FindSuitableWrapLocation(nodes, lineBegin, i, maxWidth, out newLineIndex, out characterIndex))
                        {
                            // Remove the text element, split it and insert it before and after a NEWLINE
                            Text oldText = nodes[newLineIndex] as Text;
                            // The Text node is replaced by up to three nodes. Each new piece keeps
                            // the original RTL flag.
                            nodes.RemoveAt(newLineIndex);

                            int currentNewLineIndex = newLineIndex;

                            // The after-break text starts past the whitespace. In the "hello "
                            // example, characterIndex 5 leaves nothing after it, so no trailing
                            // Text is inserted.
                            int afterBreakLength = oldText.Data.Length - (characterIndex + 1);
                            if (afterBreakLength > 0)
                            {
                                string afterBreak = oldText.Data.Substring(characterIndex + 1, afterBreakLength);
                                nodes.Insert(newLineIndex, new Text(afterBreak, oldText.RTL));
                            }

                            // Inserting the after part, the NewLine and the before part at the
                            // same index yields the order before, NewLine, after.
                            nodes.Insert(newLineIndex, new NewLine("\n"));

                            // The before part keeps the whitespace at its end. A break at index 0
                            // would leave only that whitespace, so it is dropped.
                            if (characterIndex > 0)
                            {
                                string beforeBreak = oldText.Data.Substring(0, characterIndex + 1);
                                nodes.Insert(newLineIndex, new Text(beforeBreak, oldText.RTL));

                                // Track where the new line was inserted
                                ++currentNewLineIndex;
                            }


                            // Set i to new line index.
                            i = currentNewLineIndex;
                            // The loop resumes just after the inserted NewLine, so the rest of the
                            // old line is accumulated again and can wrap a second time.
                            lineBegin = currentNewLineIndex + 1;
                        }
                        else
                        {
                            // Without a whitespace break point, the overlong line stays as it is
                            // and measuring moves on to the next line.
                            lineBegin = i + 1;
                            // Failed to find suitable line break...
                            // continue on
                        }
                    }
                    else
                    {
                        lineBegin = i + 1;
                        // Set line begin
                        // continue on
                    }



                    // The buffer is cleared so the next line is measured on its own.
                    lineMeasure.Remove(0, lineMeasure.Length);
                }
            }



            return nodes;
        }
    }
}
