/*
 * Declares the script node that sets an Outline Text Mesh's text, taking the object holding it (or
 * its parent) and the new string as inputs.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    [ScriptNode("Actions/Effects/OutlineTextMesh/Set TextMeshText", "Sets the text of an Outline Text Mesh on the object or one of its direct children.")]
    public sealed partial class OutlineTextMeshSetTextMeshText {
        [ScriptPort("textObject", "The object holding the Outline Text Mesh, or its parent.")]
        private readonly InputPort<GameObject> textObject;

        [ScriptPort("textMeshText", "The text to set.")]
        private readonly InputPort<string> textMeshText;
    }
}
