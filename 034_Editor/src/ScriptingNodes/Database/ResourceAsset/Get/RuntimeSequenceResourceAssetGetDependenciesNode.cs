/*
 * Copies a resource asset's Dependencies array to the dependencies output port, then calls
 * SetAsDone. A null asset logs an error and outputs null instead.
 */
using CalmScript;
using LibraryContent.Database;

namespace LibraryContent.ScriptingNodes
{
    [ScriptNode("Actions/LibraryContent/Database/ResourceAsset/Get/Get ResourceAsset Dependencies", "Gets the dependencies from a Resource Asset.")]
    internal sealed class ResourceAssetGetDependencies : ScriptAction
    {
        /// <summary>
        /// The Resource Asset.
        /// </summary>
        [ScriptPort("resourceAsset", "The Resource Asset.")]
        private InputPort<LibraryContent.Database.ResourceAsset> resourceAsset = new InputPort<LibraryContent.Database.ResourceAsset>();

        /// <summary>
        /// The resulting dependencies from the Resource Asset.
        /// </summary>
        [ScriptPort("dependencies", "The resulting dependencies from the Resource Asset.")]
        private OutputPort<string[]> result = new OutputPort<string[]>();

        protected override void OnExecuted()
        {
            LibraryContent.Database.ResourceAsset resourceAssetValue = resourceAsset.GetValue();
            
            if (resourceAssetValue != null)
            {
                // The property's value is assigned directly, with no copy or filtering in this
                // node.
                result.Value = resourceAssetValue.Dependencies;
            }
            else
            {
                LogError("Instance 'resourceAsset' is null!");
                
                // Null here means a missing asset, and downstream nodes see the same output from
                // an asset whose Dependencies is null; only the logged error tells the two apart.
                result.Value = null;
            }

            SetAsDone();
        }
    }
}
