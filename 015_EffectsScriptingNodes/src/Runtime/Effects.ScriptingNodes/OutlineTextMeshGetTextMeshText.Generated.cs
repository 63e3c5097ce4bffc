/*
 * Declares the script node that reads an Outline Text Mesh's text: an input port for the object or
 * its parent, and a string output port for the text.
 */
using UnityEngine;
using CalmScript;

namespace Effects.ScriptingNodes {
    [ScriptNode("Actions/Effects/OutlineTextMesh/Get TextMeshText", "Gets the text of an Outline Text Mesh on the object or one of its direct children.")]
    public sealed partial class OutlineTextMeshGetTextMeshText {
        [ScriptPort("textObject", "The object holding the Outline Text Mesh, or its parent.")]
        private readonly InputPort<GameObject> textObject;

        [ScriptPort("result", "The text.")]
        private readonly OutputPort<string> result;
    }
}
