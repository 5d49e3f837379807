using System;
using System.Collections.Generic;
using Dorroro.Common.Interfaces;
using Dorroro.Core.DcpManager.DcpReset.Factories;
using Dorroro.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Core.DcpManager.DcpReset.Domain
{
    /// <summary>
    /// The shared data of one reset run over several devices. The lists are only changed under a
    /// lock on the context, as the answers come in on the processing thread.
    /// </summary>
    public class DcpResetContext
    {
        public INetworkCoreManager NetworkCoreManager { get; private set; }

        public IList<IScannerDevice> Devices { get; private set; }

        public Func<string, string, bool> ConfirmActiveArReset { get; private set; }

        public Action<string, string, IList<IPnInterfaceBase>> ShowCommunicationErrorInfo { get; private set; }

        public Action ResetNetworkParametersFinished { get; private set; }

        public IDcpResetStateFactory StateFactory { get; } = new DcpResetStateFactory();

        /// <summary>
        /// The devices whose ARData record names open application relations.
        /// </summary>
        public IList<IScannerDevice> ActiveArDevices { get; } = new List<IScannerDevice>();

        /// <summary>
        /// The devices that did not confirm their reset.
        /// </summary>
        public IList<IPnInterfaceBase> NotTreatedDevices { get; } = new List<IPnInterfaceBase>();

        /// <summary>
        /// Cleared when the user did not confirm resetting devices with active ARs.
        /// </summary>
        public bool IsArConfirmed { get; set; } = true;

        public void Init(INetworkCoreManager networkCoreManager, IList<IScannerDevice> devices, Func<string, string, bool> confirmActiveArReset,
            Action<string, string, IList<IPnInterfaceBase>> showCommunicationErrorInfo, Action resetNetworkParametersFinished)
        {
            NetworkCoreManager = networkCoreManager;
            Devices = devices;
            ConfirmActiveArReset = confirmActiveArReset;
            ShowCommunicationErrorInfo = showCommunicationErrorInfo;
            ResetNetworkParametersFinished = resetNetworkParametersFinished;
        }

        public void TransitionToState(IDcpResetState state)
        {
            state.EnterState(this);
        }
    }
}
