using UnityEngine;
using CalmScript;
using Effects;

namespace Effects.ScriptingNodes {
    /// <summary>
    /// Action Node Declaration
    /// </summary>
    public sealed partial class OutlineTextMeshGetTextMeshText : ScriptAction {
        /// <summary>
        /// Initializes Input and Output data.
        /// </summary>
        public OutlineTextMeshGetTextMeshText() {
            this.textObject = new InputPort<GameObject>();
            this.result = new OutputPort<string>();
        }

        /// <summary>
        /// Logics to be executed in play mode.
        /// </summary>
        protected override void OnExecuted() {
            GameObject gameObject = textObject.GetValue();
            OutlineTextMesh outlineTextMesh = gameObject.GetComponent<OutlineTextMesh>();

            // Tries to find in childred
            if (!outlineTextMesh && gameObject.transform.childCount > 0)
                outlineTextMesh = gameObject.transform.GetChild(0).GetComponent<OutlineTextMesh>();

            // Would be a bit convoluted, but... Tries to find in all direct childred.
            if (!outlineTextMesh) {
                int children = gameObject.transform.childCount;

                for (int i = 0; i < children; i++) {
                    OutlineTextMesh found = gameObject.transform.GetChild(i).GetComponent<OutlineTextMesh>();

                    if (found) {
                        outlineTextMesh = found;
                        break;
                    }
                }
            }

            if (!(bool)outlineTextMesh) {
                LogError("Finding OutlineTextMesh component was to inconvenient, try applying another GameObject to input.\n");
                result.Value = null;
            }
            else
                result.Value = outlineTextMesh.TextMeshText;

            SetAsDone();
        }
    }
}
