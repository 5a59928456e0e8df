/*
 * Possible results of a permission check; Denied is the default value.
 */
namespace SwitchApp.Permissions
{
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}
