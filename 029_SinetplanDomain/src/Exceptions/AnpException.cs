/*
 * Declares an ApplicationException subclass whose three constructors pass an optional message and
 * inner exception straight to the base class.
 */
using System;

namespace Sinetplan.Domain.Exceptions
{
    public class AnpException : ApplicationException
    {
        public AnpException()
        {
        }

        public AnpException(string message)
            : base(message)
        {
        }

        public AnpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
