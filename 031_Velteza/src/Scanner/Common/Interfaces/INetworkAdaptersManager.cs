namespace Velteza.Scanner.Common.Interfaces
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Knows the network adapters of the PC and which one is in use; tells when they change.
    /// </summary>
    public interface INetworkAdaptersManager : INotifyPropertyChanged
    {
        IEnumerable<INetworkAdapter> AvailableAdapters { get; }

        bool IsAdapterSelected { get; }

        INetworkAdapter SelectedAdapter { get; }

        void SelectAdapter(INetworkAdapter adapter);

        /// <summary>
        /// Reads the adapters of the PC anew.
        /// </summary>
        void RefreshAdaptersList();
    }
}
