namespace Velteza.Scanner.Processing.Domain
{
    using System;

    /// <summary>
    /// This pairs the failed request with its exception, so a handler can tell which request
    /// failed.
    /// </summary>
    public class CommunicationException : ICommunicationException
    {
        public CommunicationException(ICommunicationRequestParameters parameters, Exception exception)
        {
            this.Parameters = parameters;
            this.Exception = exception;
        }

        public ICommunicationRequestParameters Parameters { get; }

        public Exception Exception { get; }
    }
}
