namespace TalroRo.Abstractions
{
    /// <summary>
    /// Keys stored in the settings table's Parametr_Name column. The column allows at most 20
    /// characters.
    /// </summary>
    public static class ParamSettingsAbstraction
    {
        public const string ProductsUpdatedAt = "info_last_product";

        public const string LabelNameLeadString = "info_label";

        public const string LabelDefaultString = "info_label1";

        /// <summary>
        /// Defines the name the drive will be presenting itself to computer as.
        /// Not displayed in terminal only PC software.
        /// </summary>
        public const string DeviceNameFromApi = "info_device_name";
    }
}
