/*
 * Contract for a disposable manager that initializes from an adapters manager, connects to one
 * network adapter, reports IsConnected, and sends processing or PROFINET requests; Init and
 * Connect return a Result.
 */
using System;

using Velteza.Common.Base;
using Velteza.Network.Profinet.Domain.Parameters;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Domain;

namespace Dorroro.Core.DcpManager.Interfaces
{
    public interface IDcpCommunicationManager : IDisposable
    {
        bool IsConnected { get; }

        void SendProcessingRequest(ICommunicationRequestParameters parameters);

        void SendProfinetrequest(IRequestParameters parameters);

        Result Connect(INetworkAdapter networkAdapter);

        Result Init(INetworkAdaptersManager networkAdaptersManager);

        void Disconnect();
    }
}
