using JSignalRCommon.Models.Enums;
using System.Collections.Generic;

namespace JSignalRCommon.Models
{
    /// <summary>
    /// The head every command message carries: which command, and for which terminals.
    /// </summary>
    public class MessageType
    {
        public CommandType CommandType { get; set; }
    }

    public class CommandType
    {
        public ApiCommandsEnum ApiCommands { get; set; }

        /// <summary>
        /// Device ids of the terminals the command is for.
        /// </summary>
        public List<string> Receiver { get; set; }
    }
}
