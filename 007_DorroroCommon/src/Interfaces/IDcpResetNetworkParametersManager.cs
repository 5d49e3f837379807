namespace Dorroro.Common.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Dorroro.Domain;
    using Velteza.Common.Base;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Unlike the set manager, this takes plain Func and Action callbacks instead of a request
    /// object. The error callback receives a list of interfaces rather than one device, and
    /// confirmActiveArReset takes title and message like ConfirmActiveArSet.
    /// </summary>
    public interface IDcpResetNetworkParametersManager
    {
        /// <summary>
        /// Resets the network parameters of devices to default status (like factory reset):
        /// No ip, no name, remanent disabled (no flash mode).
        /// The devices return from flash mode but have no network parameters afterwards.
        /// </summary>
        /// <param name="deviceList">List of devices which network parameters should be resetted.</param>
        /// <param name="confirmActiveArReset">Logic to handle possible aborts while beeing AR.</param>
        /// <param name="showCommunicationErrorInfo">Info to show possible errors to the user.</param>
        /// <param name="resetNetworkParametersFinished">Logic to perform after the network parameters have been resetted.</param>
        /// <returns></returns>
        Result ResetDevicesNetworkParameters(IList<IScannerDevice> deviceList,
                                                    Func<string,string,bool> confirmActiveArReset,
                                                    Action<string, string,IList<IPnInterfaceBase>> showCommunicationErrorInfo,
                                                    Action resetNetworkParametersFinished);
    }
}
