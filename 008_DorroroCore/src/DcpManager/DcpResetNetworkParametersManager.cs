using System;
using System.Collections.Generic;
using Dorroro.Common.Interfaces;
using Dorroro.Core.DcpManager.DcpReset.Domain;
using Dorroro.Domain;
using Velteza.Common.Base;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.DcpManager
{
    public class DcpResetNetworkParametersManager : IDcpResetNetworkParametersManager
    {
        private readonly INetworkCoreManager networkCoreManager;

        public DcpResetNetworkParametersManager(INetworkCoreManager networkCoreManager)
        {
            this.networkCoreManager = networkCoreManager;
        }

        /// <summary>
        /// Starts the run (reading the ARData records first) and returns; the callbacks report the rest.
        /// </summary>
        public Result ResetDevicesNetworkParameters(IList<IScannerDevice> deviceList, Func<string, string, bool> confirmActiveArReset,
            Action<string, string, IList<IPnInterfaceBase>> showCommunicationErrorInfo, Action resetNetworkParametersFinished)
        {
            // A new context per call, so runs never share devices or counts.
            var context = new DcpResetContext();
            context.Init(networkCoreManager, deviceList, confirmActiveArReset, showCommunicationErrorInfo, resetNetworkParametersFinished);
            // The ARData records are read first, before the question about active ARs.
            context.TransitionToState(context.StateFactory.CreateReadArDataState());
            // Always Ok, returned before any device answered; failures come through
            // showCommunicationErrorInfo.
            return Result.Ok();
        }
    }
}
