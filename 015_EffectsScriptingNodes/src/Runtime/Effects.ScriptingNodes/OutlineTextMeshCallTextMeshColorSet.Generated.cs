/*
 * Declares the script node that sets an Outline Text Mesh's text and outline colors. It has input
 * ports for the object holding the component (or its parent) and for the two colors.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    [ScriptNode("Actions/Effects/OutlineTextMesh/Call TextMeshColorSet", "Sets the text and outline colors of an Outline Text Mesh on the object or one of its direct children.")]
    public sealed partial class OutlineTextMeshCallTextMeshColorSet {
        [ScriptPort("textObject", "The object holding the Outline Text Mesh, or its parent.")]
        private readonly InputPort<GameObject> textObject;

        [ScriptPort("colorText", "The text color.")]
        private readonly InputPort<Color> colorText;

        [ScriptPort("colorTextOutline", "The outline color.")]
        private readonly InputPort<Color> colorTextOutline;
    }
}
