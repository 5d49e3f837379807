namespace Velteza.Scanner.Common.Interfaces
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Knows the network adapters of the PC and which one is in use; raises PropertyChanged for
    /// "AvailableAdapters" and "SelectedAdapter".
    /// </summary>
    public interface INetworkAdaptersManager : INotifyPropertyChanged
    {
        IEnumerable<INetworkAdapter> AvailableAdapters { get; }

        bool IsAdapterSelected { get; }

        INetworkAdapter SelectedAdapter { get; }

        void SelectAdapter(INetworkAdapter adapter);

        /// <summary>
        /// Reads the adapters of the PC again.
        /// </summary>
        void RefreshAdaptersList();
    }
}
