using System;
using UnityEngine;

namespace Webcam
{
    /// <summary>
    /// The user's permission for the app to use the cameras: checked, or asked for. The answer to a request comes in
    /// asynchronously; <see cref="UpdatePermissionRequest"/>, called each frame, hands it to the granted or the denied
    /// callback.
    /// </summary>
    public class WebcamPermissions
    {
        private AsyncOperation request;
        private Action onGranted;
        private Action onDenied;

        /// <summary>
        /// The permission as last checked.
        /// </summary>
        public bool HasPermission { get; private set; }

        public bool CheckPermission()
        {
            HasPermission = Application.HasUserAuthorization(UserAuthorization.WebCam);
            return HasPermission;
        }

        public void RequestPermission(Action granted, Action denied)
        {
            onGranted = granted;
            onDenied = denied;
            if (request == null)
            {
                request = Application.RequestUserAuthorization(UserAuthorization.WebCam);
            }
        }

        public void UpdatePermissionRequest()
        {
            if (request == null || !request.isDone)
            {
                return;
            }

            request = null;
            Action answer = CheckPermission() ? onGranted : onDenied;
            onGranted = null;
            onDenied = null;
            if (answer != null)
            {
                answer();
            }
        }
    }
}
