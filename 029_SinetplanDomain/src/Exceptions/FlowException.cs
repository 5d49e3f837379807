/*
 * Wraps a flow failure: the message goes to the base type and the causing exception stays in
 * OriginalException.
 */
using System;

namespace Sinetplan.Domain.Exceptions
{
   public class FlowException : AnpException
   {
      public FlowException(string message, Exception originalException) : base(message) => OriginalException = originalException;

      public Exception OriginalException { get; private set; }
   }
}
