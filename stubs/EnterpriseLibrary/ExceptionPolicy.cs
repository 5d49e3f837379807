// Small stand-in for the Enterprise Library exception handling block, written for this project from its callers.
using System;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    /// <summary>
    /// Applies a named exception policy. The only policy the callers name, "Logging Policy", writes
    /// the exception to the trace listeners and asks for no rethrow.
    /// </summary>
    public static class ExceptionPolicy
    {
        /// <summary>
        /// Logs the exception through the trace listeners under the policy name.
        /// </summary>
        /// <returns>Whether the caller should rethrow: false, the exception has been handled.</returns>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            if (exceptionToHandle == null)
            {
                throw new ArgumentNullException(nameof(exceptionToHandle));
            }
            Trace.TraceError("{0}: {1}", policyName, exceptionToHandle);
            return false;
        }
    }
}
