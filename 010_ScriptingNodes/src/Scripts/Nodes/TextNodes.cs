/*
 * Exposes properties of Unity UI's Text as script action nodes, one node per property read. Every
 * node follows the same flow inside OnExecuted. It reads the Text from its input port and copies
 * the chosen property into its output port when the Text is non-null. Otherwise it writes the
 * output type's default, then calls SetAsDone. Those defaults are null for references, 0 for
 * numbers, false for bools and the zero member for enums. A missing Text therefore looks the same
 * downstream as a Text whose property holds that value. Nodes share no state and read the property
 * once per execution.
 */
using CalmScript;
using UnityEngine;
using UnityEngine.UI;

namespace CalmScript
{
    /// <summary>
    /// Gets the alignment from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text Alignment", "Gets the alignment from a Text." )]
    sealed class TextGetAlignment : ScriptAction
    {
        /// <summary>
        /// Supplies the Text component. Every node in this file reads its input port the same way,
        /// calling GetValue once per run.
        /// </summary>
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// The attribute names the port alignment while the field is named result; the code writes
        /// to the field, result.
        /// </summary>
        [ScriptPort( "alignment", "The resulting alignment from the Text." )]
        OutputPort<global::UnityEngine.TextAnchor> result = new OutputPort<global::UnityEngine.TextAnchor>();

        /// <summary>
        /// Reads, stores and completes in a single call; nothing waits for a later frame.
        /// </summary>
        protected override void OnExecuted()
        {
            // The local shadows the field of the same name, so the port is reached through
            // this.text.
            var text = this.text.GetValue();
            // Unity's overloaded == for UnityEngine.Object also treats a destroyed Text as null,
            // sending it to the default branch.
            if( text != null )
            {
                // TextAnchor is an enum, so the default branch writes its zero member. That is a
                // real anchor, not a marker meaning no Text.
                var r = text.alignment;
                this.result.Value = r;
            }
            else this.result.Value = default;
            // Reached on both branches, so the node completes even when no Text was connected.
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the cached text generator from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text CachedTextGenerator", "Gets the cached text generator from a Text." )]
    sealed class TextGetCachedTextGenerator : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Carries a TextGenerator reference, or null when the Text is missing.
        /// </summary>
        [ScriptPort( "cachedTextGenerator", "The resulting cached text generator from the Text." )]
        OutputPort<global::UnityEngine.TextGenerator> result = new OutputPort<global::UnityEngine.TextGenerator>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads the property once and passes whatever reference it returns straight to the
                // output.
                var r = text.cachedTextGenerator;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the cached text generator for layout from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text CachedTextGeneratorForLayout", "Gets the cached text generator for layout from a Text." )]
    sealed class TextGetCachedTextGeneratorForLayout : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Reads a different property from the cached text generator node above. The two outputs
        /// come from separate members and are not assumed equal.
        /// </summary>
        [ScriptPort( "cachedTextGeneratorForLayout", "The resulting cached text generator for layout from the Text." )]
        OutputPort<global::UnityEngine.TextGenerator> result = new OutputPort<global::UnityEngine.TextGenerator>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Same null handling as the other reference-typed outputs: null when there is no
                // Text.
                var r = text.cachedTextGeneratorForLayout;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the default material from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text DefaultMaterial", "Gets the default material from a Text." )]
    sealed class TextGetDefaultMaterial : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// A Material reference; a missing Text leaves null here.
        /// </summary>
        [ScriptPort( "defaultMaterial", "The resulting default material from the Text." )]
        OutputPort<global::UnityEngine.Material> result = new OutputPort<global::UnityEngine.Material>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads defaultMaterial, a separate property from any material assigned elsewhere
                // on the component.
                var r = text.defaultMaterial;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the flexible height from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text FlexibleHeight", "Gets the flexible height from a Text." )]
    sealed class TextGetFlexibleHeight : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Float output. With no Text the result is 0, so a missing component cannot be told apart
        /// from a genuine 0 by this port alone.
        /// </summary>
        [ScriptPort( "flexibleHeight", "The resulting flexible height from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Copied into a local first and then assigned, the same two-step shape every node
                // here uses.
                var r = text.flexibleHeight;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the flexible width from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text FlexibleWidth", "Gets the flexible width from a Text." )]
    sealed class TextGetFlexibleWidth : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Width counterpart of the flexible height node, with the same 0 default when no Text is
        /// present.
        /// </summary>
        [ScriptPort( "flexibleWidth", "The resulting flexible width from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Read fresh on each execution, so the output follows any layout change made since
                // the last run.
                var r = text.flexibleWidth;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the font from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text Font", "Gets the font from a Text." )]
    sealed class TextGetFont : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Null either when no Text is supplied or when the Text has no font assigned; the node
        /// does not separate the two cases.
        /// </summary>
        [ScriptPort( "font", "The resulting font from the Text." )]
        OutputPort<global::UnityEngine.Font> result = new OutputPort<global::UnityEngine.Font>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Passes the Font reference as is; this node does not check it.
                var r = text.font;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the font size from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text FontSize", "Gets the font size from a Text." )]
    sealed class TextGetFontSize : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Int output. For example, a Text at size 14 outputs 14, while a missing Text outputs 0.
        /// </summary>
        [ScriptPort( "fontSize", "The resulting font size from the Text." )]
        OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads the size stored on the component. The resize-for-best-fit nodes below
                // expose their own min and max values.
                var r = text.fontSize;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the font style from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text FontStyle", "Gets the font style from a Text." )]
    sealed class TextGetFontStyle : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// FontStyle is an enum, so the default branch gives its zero member rather than an error
        /// value.
        /// </summary>
        [ScriptPort( "fontStyle", "The resulting font style from the Text." )]
        OutputPort<global::UnityEngine.FontStyle> result = new OutputPort<global::UnityEngine.FontStyle>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Copies the style value once; later changes to the Text need another execution to
                // show up.
                var r = text.fontStyle;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the horizontal overflow from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text HorizontalOverflow", "Gets the horizontal overflow from a Text." )]
    sealed class TextGetHorizontalOverflow : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// An enum output, again falling back to its zero member when the Text is missing.
        /// </summary>
        [ScriptPort( "horizontalOverflow", "The resulting horizontal overflow from the Text." )]
        OutputPort<global::UnityEngine.HorizontalWrapMode> result = new OutputPort<global::UnityEngine.HorizontalWrapMode>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Only the horizontal setting is read here; this file has no node for vertical
                // overflow.
                var r = text.horizontalOverflow;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the layout priority from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text LayoutPriority", "Gets the layout priority from a Text." )]
    sealed class TextGetLayoutPriority : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Int output with a default of 0 when there is no Text.
        /// </summary>
        [ScriptPort( "layoutPriority", "The resulting layout priority from the Text." )]
        OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Read directly from the Text; the node does not combine it with any other
                // component's priority.
                var r = text.layoutPriority;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the line spacing from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text LineSpacing", "Gets the line spacing from a Text." )]
    sealed class TextGetLineSpacing : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Float output; a missing Text gives 0.
        /// </summary>
        [ScriptPort( "lineSpacing", "The resulting line spacing from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Copied as the Text reports it, with no scaling or clamping by this node.
                var r = text.lineSpacing;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the main texture from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text MainTexture", "Gets the main texture from a Text." )]
    sealed class TextGetMainTexture : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Texture reference, null when the input is missing.
        /// </summary>
        [ScriptPort( "mainTexture", "The resulting main texture from the Text." )]
        OutputPort<global::UnityEngine.Texture> result = new OutputPort<global::UnityEngine.Texture>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Passes the Texture reference straight through to the output.
                var r = text.mainTexture;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the min height from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text MinHeight", "Gets the min height from a Text." )]
    sealed class TextGetMinHeight : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Float output, 0 when no Text is present, like the other size readers.
        /// </summary>
        [ScriptPort( "minHeight", "The resulting min height from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads minHeight in this run; the min width node next does the same for width.
                var r = text.minHeight;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the min width from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text MinWidth", "Gets the min width from a Text." )]
    sealed class TextGetMinWidth : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Width counterpart of the min height node, with the same null handling.
        /// </summary>
        [ScriptPort( "minWidth", "The resulting min width from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Copied unchanged into the output.
                var r = text.minWidth;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the pixels per unit from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text PixelsPerUnit", "Gets the pixels per unit from a Text." )]
    sealed class TextGetPixelsPerUnit : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Float output. When the Text is missing the result is 0, so downstream division by it
        /// needs care.
        /// </summary>
        [ScriptPort( "pixelsPerUnit", "The resulting pixels per unit from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads pixelsPerUnit once per execution and stores it as is.
                var r = text.pixelsPerUnit;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the preferred height from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text PreferredHeight", "Gets the preferred height from a Text." )]
    sealed class TextGetPreferredHeight : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Float output; 0 when no Text is supplied.
        /// </summary>
        [ScriptPort( "preferredHeight", "The resulting preferred height from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Read on demand at execution time, so its value depends on the Text's current
                // content and settings.
                var r = text.preferredHeight;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the preferred width from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text PreferredWidth", "Gets the preferred width from a Text." )]
    sealed class TextGetPreferredWidth : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Width counterpart of the preferred height node, with the same 0 default.
        /// </summary>
        [ScriptPort( "preferredWidth", "The resulting preferred width from the Text." )]
        OutputPort<float> result = new OutputPort<float>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Copied straight to the output with no rounding.
                var r = text.preferredWidth;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the resize text for best fit from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text ResizeTextForBestFit", "Gets the resize text for best fit from a Text." )]
    sealed class TextGetResizeTextForBestFit : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Bool output. A missing Text gives false, the same as a Text with best fit turned off.
        /// </summary>
        [ScriptPort( "resizeTextForBestFit", "The resulting resize text for best fit from the Text." )]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Only reports the flag; the min and max sizes are read by the next two nodes.
                var r = text.resizeTextForBestFit;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the resize text max size from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text ResizeTextMaxSize", "Gets the resize text max size from a Text." )]
    sealed class TextGetResizeTextMaxSize : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Int output, 0 when the Text is missing.
        /// </summary>
        [ScriptPort( "resizeTextMaxSize", "The resulting resize text max size from the Text." )]
        OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads the upper bound used with best fit. It is paired with the min size node
                // below.
                var r = text.resizeTextMaxSize;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the resize text min size from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text ResizeTextMinSize", "Gets the resize text min size from a Text." )]
    sealed class TextGetResizeTextMinSize : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Int output; a missing Text gives 0.
        /// </summary>
        [ScriptPort( "resizeTextMinSize", "The resulting resize text min size from the Text." )]
        OutputPort<int> result = new OutputPort<int>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Lower bound counterpart of the max size node, read the same way.
                var r = text.resizeTextMinSize;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the support rich text from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text SupportRichText", "Gets the support rich text from a Text." )]
    sealed class TextGetSupportRichText : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// Bool output. False means either no Text was connected or rich text is turned off.
        /// </summary>
        [ScriptPort( "supportRichText", "The resulting support rich text from the Text." )]
        OutputPort<bool> result = new OutputPort<bool>();

        protected override void OnExecuted()
        {
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reports the flag only; it does not inspect the string for markup.
                var r = text.supportRichText;
                this.result.Value = r;
            }
            else this.result.Value = default;
            SetAsDone();
        }
    }
}

namespace CalmScript
{
    /// <summary>
    /// Gets the text from a Text.
    /// </summary>
    [ScriptNode( "Actions/UI/Text/Get/Get Text Text", "Gets the text from a Text." )]
    sealed class TextGetText : ScriptAction
    {
        [ScriptPort( "text", "The Text." )]
        InputPort<global::UnityEngine.UI.Text> text = new InputPort<global::UnityEngine.UI.Text>();
        /// <summary>
        /// The attribute names this port value, distinct from the input port's name text; the field
        /// is still result.
        /// </summary>
        [ScriptPort( "value", "The resulting text from the Text." )]
        OutputPort<string> result = new OutputPort<string>();

        protected override void OnExecuted()
        {
            // Here the local, the field and the input port all carry the name text, so this.text
            // is what selects the port.
            var text = this.text.GetValue();
            if( text != null )
            {
                // Reads the displayed string. When no Text is present the output is null rather
                // than any string.
                var r = text.text;
                this.result.Value = r;
            }
            else this.result.Value = default;
            // The final step, as in every node in this file: the node is marked done after the
            // output is stored.
            SetAsDone();
        }
    }
}
