namespace SoldaVo.Services
{
    /// <summary>
    /// Restarts the device; the platform project registers the implementation with DependencyService.
    /// </summary>
    public interface IRebootDeviceServices
    {
        void RebootDevice();
    }
}
