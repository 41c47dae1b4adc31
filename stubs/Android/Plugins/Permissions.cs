// Stand-in for the Plugin.Permissions package: the stand-in device's user grants the app storage.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Storage,
    }

    public enum PermissionStatus
    {
        Denied,
        Granted,
    }

    public interface IPermissions
    {
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission) { Permission = permission; }

        public Permission Permission { get; }
    }

    public class StoragePermission : BasePermission
    {
        public StoragePermission() : base(Permission.Storage) { }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new DevicePermissions();

        sealed class DevicePermissions : IPermissions
        {
            /// <summary>
            /// Grants storage at once without a prompt, unlike Plugin.Permissions, which shows
            /// Android's permission dialog and returns the user's answer; every other permission
            /// gives Denied.
            /// </summary>
            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() =>
                Task.FromResult(new T().Permission == Permission.Storage ? PermissionStatus.Granted : PermissionStatus.Denied);

            // Android asks for a rationale only after the user has refused once; nothing was refused.
            public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);
        }
    }
}
