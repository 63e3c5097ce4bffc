/*
 * Takes the true branch at once if camera permission is already held. Otherwise it asks the user
 * and hands ExecuteOnTrue and ExecuteOnFalse to WebcamPermissions as callbacks. Update polls
 * UpdatePermissionRequest on every tick to move the request forward.
 */
using System;
using CalmScript;

namespace Webcam.ScriptingNodes
{
    [ScriptNode("Actions/Webcam/Permissions/Webcam Request Permission", "Request webcam device permission from user.")]
    class WebcamPermissionsRequestPermissionAction : BranchScriptAction
    {
        WebcamPermissions permissions;

        protected override void OnInit(bool stage)
        {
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
                permissions.RequestPermission(new Action(ExecuteOnTrue), new Action(ExecuteOnFalse));
        }

        public override void Update(float dt)
        {
            base.Update(dt);

            // This call runs on every tick, whether or not a request is pending.
            permissions.UpdatePermissionRequest();
        }
    }
}
