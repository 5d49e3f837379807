/*
 * Carries a license error with a separate Title beside the message; the three-argument constructor
 * chains to the two-argument one, so Title is set before OriginalException.
 */
using System;

namespace Sinetplan.Domain.Exceptions
{
   public class AnpLicenseException : AnpException
   {
      public AnpLicenseException(string title, string message)
         : base(message) => Title = title;

      public string Title { get; private set; }

      public AnpLicenseException(string title, string message, Exception originalException)
        : this(title, message) => OriginalException = originalException;

      public Exception OriginalException { get; private set; }
   }
}
