using System;
using System.Runtime.Serialization;
using System.Windows;

namespace Dorroro.Gui.Common
{
    /// <summary>
    /// Signals problems with exporting to CSV
    /// </summary>
    [Serializable]
    public class ExportToCsvException : Exception
    {
        /// <summary>
        /// Creates a new instance of type <see cref="ExportToCsvException"/> .
        /// </summary>
        public ExportToCsvException(string message, MessageBoxResult result)
            : base(message)
        {
            // Keeps the choice the user made in the save dialog, so code that catches this
            // exception can react to that choice, not just to the message.
            Result = result;
        }

        /// <exclude />
        protected ExportToCsvException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Result of the <see cref="MessageBoxResult"/> from save attempt
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
