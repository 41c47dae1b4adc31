/*
 * Identifies a client device by its identifier, custom name, current operator and software
 * version. Constructors differ in which of these they set.
 */
using System;

namespace TalroRo.Models
{
    public class DeviceData
    {
        public string UniqueIdentifier { get; set; }
        public string DeviceCustomName { get; set; }
        public string CurrentOperator { get; set; }
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Generates a fresh GUID string on each call and sets the three text fields to empty
        /// strings.
        /// </summary>
        public DeviceData()
        {
            UniqueIdentifier = Guid.NewGuid().ToString();
            DeviceCustomName = string.Empty;
            CurrentOperator = string.Empty;
            SoftwareVersion = string.Empty;
        }

        /// <summary>
        /// The overloads set only their parameters and leave the rest null. For example, new
        /// DeviceData("x") has null DeviceCustomName, CurrentOperator and SoftwareVersion, unlike
        /// the empty strings from the parameterless constructor.
        /// </summary>
        public DeviceData(string deviceId)
        {
            UniqueIdentifier = deviceId;
        }

        public DeviceData(string deviceId, string customName)
        {
            UniqueIdentifier = deviceId;
            DeviceCustomName = customName;
        }

        public DeviceData(string deviceId, string customName, string operatorId)
        {
            UniqueIdentifier = deviceId;
            DeviceCustomName = customName;
            CurrentOperator = operatorId;
        }
    }
}
