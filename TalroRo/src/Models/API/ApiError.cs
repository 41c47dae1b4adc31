using System;

namespace TalroRo.Models.API
{
    /// <summary>
    /// The error body returned by the API. Message is meant for the caller.
    /// </summary>
    public class ApiError
    {
        public String Message { get; set; }

        /// <summary>
        /// Detailed description of error, e.g. stack trace.
        /// Should not be supplied in production environment.
        /// </summary>
        public String Detail { get; set; }

    }
}
