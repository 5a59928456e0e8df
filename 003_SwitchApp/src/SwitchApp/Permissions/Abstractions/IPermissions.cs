/*
 * Asynchronous permission API: rationale check, status check, a batch request returning a status
 * per permission, and opening app settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SwitchApp.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);

        bool OpenAppSettings();
    }
}
