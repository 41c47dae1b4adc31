namespace JSignalRCommon.Models
{
    /// <summary>
    /// Hands a terminal to a customer: the pin that unlocks its cradle, the customer's phone, the
    /// terminal's number in the shop system and the customer's language.
    /// </summary>
    public class SetSpendDevice : MessageType
    {
        public int UnlockPin { get; set; }
        public string CustomersPhone { get; set; }
        public int DeviceId { get; set; }
        public string Language { get; set; }
    }
}
