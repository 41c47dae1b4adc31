using Xamarin.Essentials;

namespace SoldaVo.Services
{
    /// <summary>
    /// The battery reading last stored by BatterySimpleService.SetLastState.
    /// </summary>
    public static class BatteryLastState
    {
        public static BatteryPowerSource PowerSource { get; set; }
        public static double ChargeLevel { get; set; }
    }
}
