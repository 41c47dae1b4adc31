using Xamarin.Essentials;

namespace SoldaVo.Services
{
    /// <summary>
    /// One reading of the battery, sent to the pages with ConfigMB._eventPowerChange.
    /// </summary>
    public class BatterySimpleService
    {
        public BatteryPowerSource PowerSource { get; set; }
        public double ChargeLevel { get; set; }
        public BatteryState State { get; set; }

        /// <summary>
        /// Makes this reading the one BatteryLastState holds.
        /// </summary>
        public void SetLastState()
        {
            BatteryLastState.PowerSource = PowerSource;
            BatteryLastState.ChargeLevel = ChargeLevel;
        }
    }
}
