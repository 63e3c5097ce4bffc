/*
 * Declares a record-audio permission check, a request that takes a Permissions.PermissionCallback,
 * and a call to open settings.
 */
using UnityEngine;

namespace Acronym.DevicePermissions {
    public interface IPermissions {
        bool CheckRecordAudio();
        void RequestRecordAudio(Permissions.PermissionCallback callback);
        bool OpenSettings();
    }
}
