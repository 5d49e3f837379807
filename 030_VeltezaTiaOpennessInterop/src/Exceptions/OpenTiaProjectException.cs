/*
 * A separate stateless Exception subclass whose three constructors mirror the base ones, so
 * callers can catch this failure by its type.
 */
using System;

namespace Velteza.Tia.Openness.Interop.Exceptions
{
    public class OpenTiaProjectException : Exception
    {
        public OpenTiaProjectException() : base()
        {
        }

        public OpenTiaProjectException(string message) : base(message)
        {
        }

        /// <summary>
        /// Wrapping the causing exception here keeps its details reachable through InnerException.
        /// </summary>
        public OpenTiaProjectException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
