using System;

namespace TalroRo.Models.Enums
{
    /// <summary>
    /// Says which kind of data an API exchange carries. 0 means not set.
    /// </summary>
    public enum ApiItemsEnum
    {
        UnSet = 0,
        Product = 1,
        InventoryDocument = 2,
        ClickAndCollectDocument = 3,
        Settings = 4
    }

    /// <summary>
    /// The values are spaced by ten.
    /// </summary>
    public enum ApiOperationEnum
    {
        UnSet = 0,
        Download = 10,
        Upload = 20,
        ForcedExport = 30
    }

    /// <summary>
    /// Two main ranges: minus = problems & 0…1000 = success range = not a message simply recognizable as wrong. 
    /// </summary>
    public enum StatusEnum
    {
        // Problem Range
        Exception = -3,
        /// <summary>
        /// Every negative value is a problem. Zero and above are not treated as failures by range
        /// alone.
        /// </summary>
        Failure = -2,
        Error = -1,

        // Infomation Range

        // First part of success range: Begin, wait or return/output to me
        Success = 0,
        /// <summary>
        /// Values 1 to 3 mean the job is being set up or is waiting.
        /// </summary>
        Initiating = 1,
        Initiated = 2,
        Ready = 3,

        // Second part, job in progress
        Started = 4,
        Continues = 5,
        PartiallyFinished = 6,

        //  Third part, End point options
        Finished = 7,
        Cancelled = 8,
        Abandoned = 9,

        //  IO operations
        Downloading = 10,
        Downloaded = 11,
        Uploading = 12,
        Uploaded = 13,
        PreparingToInsertData = 14,
        /// <summary>
        /// This value sits outside the 10 to 14 IO block.
        /// </summary>
        OperationAlreadyRunning = 69,

        // Parameters related
        ArgumentNullOrEmptyString = 101,
        /// <summary>
        /// The 1xx values report invalid arguments, and 200 reports an empty result.
        /// </summary>
        ArgumentContainedEmptyList = 102,
        EmptyListReturned = 200,

        // API Connectivity
        UriMustStartWithHttp = 501,
        /// <summary>
        /// The 5xx values are connectivity outcomes. 503 and 504 separate an unreachable server
        /// from a network failure.
        /// </summary>
        EmptyResultFromApiQuery = 502,
        SocketConnectionAttemptFailed = 503, // no app, timeout
        NetworkCommunicationException = 504, // no internet

        // SQLite database specific
        SQLiteDbInstanceNotOperational = 700,
        /// <summary>
        /// The 7xx values are SQLite outcomes.
        /// </summary>
        SQLiteDbOperationException = 701,
        SQLiteDbOperationFailed = 702,
        SQliteDocumentAlreadyExists = 703,
        DbSettingsReplaceError = 704,
        DbHeaderDocumentInsertError = 705,
        DbPositionInsertError = 706,

        /// <summary>
        /// Adding a record that breaches table unique constraint in table definition.
        /// </summary>
        SQLiteUniqueConstraintBreach = 719
    }

}
