/*
 * Answers the shared code's permission questions from Android's runtime permission state. Only
 * Location maps to manifest names, so any other permission always reports Denied. A request stores
 * a pending task and the permissions asked for. The task completes when OnRequestPermissionsResult
 * receives code 25; each status is then read again rather than taken from the grant array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SwitchApp.Permissions;
using SwitchApp.Permissions.Abstractions;

namespace SwitchApp.Droid.Permissions
{
    /// <summary>
    /// There is one shared instance because the pending request lives in instance fields, and the
    /// result must reach the object that asked.
    /// </summary>
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();
    }

    /// <summary>
    /// Runtime permissions of the shared code, asked to the Android system
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        private const int RequestCode = 25;

        private TaskCompletionSource<Dictionary<Permission, PermissionStatus>> _request;

        private Permission[] _requested;

        private static string[] GetManifestNames(Permission permission)
        {
            return permission == Permission.Location
                ? new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" }
                : new string[0];
        }

        private static PermissionStatus GetStatus(Permission permission)
        {
            string[] names = GetManifestNames(permission);
            // Without the Length test, All on an empty array would give Granted. Location needs
            // both coarse and fine granted.
            bool granted = names.Length > 0 && names.All(n => MainActivity.Activity.CheckSelfPermission(n) == Android.Content.PM.Permission.Granted);
            return granted ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(GetStatus(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            _requested = permissions;
            _request = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            // For example, [Location] becomes two manifest names; a request without Location sends
            // an empty array.
            MainActivity.Activity.RequestPermissions(permissions.SelectMany(GetManifestNames).ToArray(), RequestCode);
            return _request.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            if (requestCode == RequestCode && _request != null)
            {
                // TrySetResult keeps a repeated result for the same task from throwing.
                _request.TrySetResult(_requested.ToDictionary(p => p, GetStatus));
            }
        }

        public bool OpenAppSettings()
        {
            return false;
        }
    }
}
