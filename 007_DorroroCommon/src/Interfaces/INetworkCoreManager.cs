using Dorroro.Common.Events;
using Velteza.Scanner.Common.Interfaces;
using System;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Extends the Pronets IScannerNetworkCoreManager with Dorroro's exceptions better known from the wired scanner module.
    /// </summary>
    public interface INetworkCoreManager : IScannerNetworkCoreManager
    {
        /// <summary>
        /// Raised when there was an unexpected exception occured.
        /// </summary>
        event EventHandler<ExceptionEventArgs> UnexpectedException;
    }
}
