using Dorroro.Exceptions;
using Dorroro.EventLogging.Properties;

namespace Dorroro.EventLogging.Exceptions
{
    public class LoggingIOException : DorroroException
    {
        /// <summary>
        /// Uses the resource text as is, without formatting, so any placeholders or braces in it
        /// are kept literally.
        /// </summary>
        public LoggingIOException()
            : base(Resources.Msg_EventLogging_Exceptions_LoggingIOException_Message)
        {
        }
    }
}
