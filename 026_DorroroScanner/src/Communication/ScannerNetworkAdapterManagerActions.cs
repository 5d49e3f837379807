/*
 * Holds the adapter manager's two callbacks, both starting as empty lambdas, so events can be
 * raised before real handlers are attached.
 */
using Velteza.Scanner.Domain.Interfaces;
using System;

namespace Dorroro.Scanner.Communication
{
    public class ScannerNetworkAdapterManagerActions : IScannerNetworkAdapterManagerActions
    {
        public ScannerNetworkAdapterManagerActions()
        {
            NetworkAdapterStatusChanged = (e) => { };
            SelectedNetworkAdapterChanged = () => { };
        }

        public Action<INetworkAdapter> NetworkAdapterStatusChanged { get; set; }

        public Action SelectedNetworkAdapterChanged { get; set; }
    }
}
