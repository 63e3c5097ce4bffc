/*
 * Declares the callback for permission results, taking one bool named granted.
 */
namespace Acronym.DevicePermissions {
    public static class Permissions {
        public delegate void PermissionCallback(bool granted);
    }
}
