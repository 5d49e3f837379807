using Dorroro.Exceptions;
using Dorroro.EventLogging.Properties;

namespace Dorroro.EventLogging.Exceptions
{
    public class LoggingIOException : DorroroException
    {
        /// <summary>
        /// Formatted with no arguments, so the resource text must hold no placeholders or single
        /// braces.
        /// </summary>
        public LoggingIOException()
            : base(string.Format(Resources.Msg_EventLogging_Exceptions_LoggingIOException_Message))
        {
        }
    }
}
