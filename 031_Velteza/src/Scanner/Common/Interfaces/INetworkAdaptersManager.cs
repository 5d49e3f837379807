namespace Velteza.Scanner.Common.Interfaces
{
    using System.Collections.Generic;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Knows the network adapters of the PC and which one is in use.
    /// </summary>
    public interface INetworkAdaptersManager
    {
        IEnumerable<INetworkAdapter> AvailableAdapters { get; }

        bool IsAdapterSelected { get; }

        INetworkAdapter SelectedAdapter { get; }

        void SelectAdapter(INetworkAdapter adapter);
    }
}
