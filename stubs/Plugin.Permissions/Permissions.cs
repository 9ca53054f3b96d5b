/* Stand-in for Plugin.Permissions: a plain stand-in for the device whose user grants every permission
   asked for; until asked, a permission is Unknown (kept for the process). */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();
    }

    class DevicePermissions : IPermissions
    {
        readonly ConcurrentDictionary<Permission, PermissionStatus> statuses = new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(statuses.TryGetValue(permission, out PermissionStatus status) ? status : PermissionStatus.Unknown);

        // The user has never refused, so there is nothing to explain.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission permission in permissions)
            {
                results[permission] = statuses[permission] = PermissionStatus.Granted;
            }
            return Task.FromResult(results);
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Granted,
        Unknown
    }
}
