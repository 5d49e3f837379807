using System.Collections.Generic;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Interfaces intuitive Windows event log entry with explicit type definition.
    /// </summary>
    public interface ILogEntry
    {
        /// <summary>
        /// Application-defined event ID. This number is visible in Event Viewer.
        /// </summary>
        int EventID { get; set; }

        /// <summary>
        /// Application-defines event priority which is also visible in Event Viewer.
        /// </summary>
        int Priority { get; set; }

        /// <summary>
        /// Message (description) of the log entry.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// List of categories for the log entry. Default is "General".
        /// </summary>
        ICollection<string> Categories { get; }
    }
}
