namespace Velteza.Scanner.Processing.Domain
{
    using System;

    /// <summary>
    /// An exception raised while a communication request ran.
    /// </summary>
    public interface ICommunicationException
    {
        ICommunicationRequestParameters Parameters { get; }

        Exception Exception { get; }
    }
}
