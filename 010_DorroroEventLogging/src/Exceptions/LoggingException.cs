using System;
using Dorroro.Exceptions;
using Dorroro.EventLogging.Properties;

namespace Dorroro.EventLogging.Exceptions
{
    public class LoggingException : DorroroException
    {
        /// <summary>
        /// The path fills the localized message's first placeholder and the system message is left
        /// empty; a null path formats as empty text.
        /// </summary>
        public LoggingException(string path)
            : base(String.Format(Resources.Msg_EventLogging_Exceptions_LoggingException_Message, path, string.Empty))
        {
        }
    }
}
