using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JSignalRCommon.Models.Enums
{
    /// <summary>
    /// Written by name in the messages; UnSet is what a message without a command reads as.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ApiCommandsEnum
    {
        UnSet = 0,
        /// <summary>
        /// Server to terminals: hands the terminal to a customer.
        /// </summary>
        SetSpendDeviceId = 1,
        /// <summary>
        /// Terminal to server: its status.
        /// </summary>
        DeviceStatus = 2,
        /// <summary>
        /// Terminal to server: its power source changed.
        /// </summary>
        DeviceOperation = 3
    }
}
