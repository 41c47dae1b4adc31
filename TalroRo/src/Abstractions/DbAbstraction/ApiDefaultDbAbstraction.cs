/*
 * Defines the names of the client-device table and the communication-history table, and of their
 * columns. Each name is a compile-time constant, and each table's prefix (CD_ or CH_) groups its
 * columns.
 */
namespace TalroRo.Abstractions.DbAbstraction
{
    public static class ApiDefaultDbAbstraction
    {
        public const string CD_ClientDeviceTable = "ClientDeviceData";
        public const string CD_Serial = "SerialNumber";
        public const string CD_DeviceName = "DeviceName";
        public const string CD_CreatedAt = "CreatedAt";
        public const string CD_IsApproved = "IsApproved";
        public const string CD_CanReadDocuments = "CanReadDocuments";
        public const string CD_CanWriteDocuments = "CanWriteDocuments";

        public const string CH_CommunicationHistoryTable = "CommHistory";
        /// <summary>
        /// Has the same text as CD_Serial. The prefix is the only thing that keeps the two
        /// constants apart.
        /// </summary>
        public const string CH_Serial = "SerialNumber";
        public const string CH_OperationType = "OperationType";
        public const string CH_OperationAt = "OperationAt";
    }
}
