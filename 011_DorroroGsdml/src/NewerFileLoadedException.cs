/*
 * Exception that carries only a message, derived from ApplicationException.
 */
using System;

namespace Dorroro.Gsdml
{
    public class NewerFileLoadedException : ApplicationException
    {
        public NewerFileLoadedException(string message)
            : base(message) { }
    }
}
