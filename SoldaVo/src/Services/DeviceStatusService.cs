namespace SoldaVo.Services
{
    /// <summary>
    /// The device's id and what the API last said of it, shown on the pages and sent to the servers.
    /// </summary>
    public static class DeviceStatusService
    {
        public static string DeviceId { get; set; }
        public static string DeviceNameFromApi { get; set; }
        public static string DeviceLastProductUpdateTimeStemp { get; set; }
    }
}
