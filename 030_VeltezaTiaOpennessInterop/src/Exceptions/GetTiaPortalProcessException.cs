/*
 * An Exception subclass with no state of its own; each constructor only forwards its arguments to
 * the matching base constructor.
 */
using System;

namespace Velteza.Tia.Openness.Interop.Exceptions
{
    public class GetTiaPortalProcessException : Exception
    {
        public GetTiaPortalProcessException()
        {
        }

        public GetTiaPortalProcessException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception is kept as InnerException, so the underlying cause and its stack
        /// trace stay available.
        /// </summary>
        public GetTiaPortalProcessException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
