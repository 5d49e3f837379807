/*
 * Wraps an exception for event handlers; it is set at construction and read-only afterwards.
 */
namespace Dorroro.Common.Events
{
    using System;

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
