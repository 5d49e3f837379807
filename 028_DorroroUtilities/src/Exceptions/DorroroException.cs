using System;

namespace Dorroro.Exceptions
{
    /// <summary>
    /// Base of the program's own exceptions; its message is meant to be shown to the user.
    /// </summary>
    public class DorroroException : Exception
    {
        /// <summary>
        /// Creates the exception with the text shown to the user.
        /// </summary>
        public DorroroException(string message)
            : base(message)
        {
        }
    }
}
