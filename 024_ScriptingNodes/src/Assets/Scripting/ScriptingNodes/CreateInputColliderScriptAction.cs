/*
 * A scripting node that reads two GameObjects from its ports and tries to build an input collider
 * from them. It continues on the true branch on success, and on the false branch if either input
 * is null or creation fails.
 */
using CalmScript;
using InputModule.ResourceManager;
using UnityEngine;

namespace InputModule.ScriptingNodes
{
    #region CreateInputColliderScriptAction
    internal sealed class CreateInputColliderScriptAction: BranchScriptAction
    {
        #region node fields
        public readonly InputPort<GameObject> spawnedResourceObject = new InputPort<GameObject>();
        public readonly InputPort<GameObject> inputObject = new InputPort<GameObject>();
        #endregion

        protected override void OnExecuted()
        {
            var resource = this.spawnedResourceObject.GetValue();
            var input = this.inputObject.GetValue();

            // Each null check logs its own error and returns right after taking the false branch,
            // so creation is never attempted.
            if (resource == null)
            {
                this.LogError("The spawned resource object is null!");
                this.ExecuteOnFalse();
                return;
            }

            if (input == null)
            {
                this.LogError("The input object is null!");
                this.ExecuteOnFalse();
                return;
            }
            
            // The boolean this call returns alone decides which branch runs next.
            if (InputResourceCollider.CreateInputCollider(resource, input))
            {
                this.ExecuteOnTrue();
            }
            else
            {
                this.ExecuteOnFalse();
            }
        }
    }
    #endregion
}
