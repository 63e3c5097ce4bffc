/*
 * Branches on whether the application holds camera permission, taking the true output when
 * WebcamPermissions.CheckPermission returns true and the false output otherwise.
 */
using CalmScript;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Permissions/Webcam Check Permission", "Check if the application has permission for accessing camera device.")]
    class WebcamPermissionsCheckPermissionAction : BranchScriptAction
    {
        WebcamPermissions permissions;

        protected override void OnInit(bool stage)
        {
            // The helper is created only in the init stage where stage is false, and OnExecuted
            // depends on it already existing.
            if (!stage)
            {
                permissions = new WebcamPermissions();
            }

            base.OnInit(stage);
        }

        protected override void OnExecuted()
        {
            if (permissions.CheckPermission())
                ExecuteOnTrue();
            else
            {
                ExecuteOnFalse();
            }
        }
    }
}
