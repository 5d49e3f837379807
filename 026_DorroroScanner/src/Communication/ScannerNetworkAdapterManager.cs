/*
 * Tracks which network adapter is selected and relays adapter events to callbacks in
 * IScannerNetworkAdapterManagerActions. A change of the manager's SelectedAdapter property calls
 * SelectedNetworkAdapterChanged. SelectNetworkAdapter then moves the availability subscription
 * from the previous adapter to the current one. The subscriptions go through WeakEventManager, so
 * the event sources hold this object only weakly. An availability change is reported only while
 * that adapter is still the manager's selection.
 */
using PcapDotNet.Core;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain.Interfaces;
using System.ComponentModel;
using System.Windows;

namespace Dorroro.Scanner.Communication
{
    public class ScannerNetworkAdapterManager : IScannerNetworkAdapterManager
    {
        private readonly INetworkAdaptersManager adaptersManager;
        private readonly IScannerNetworkAdapterManagerActions actions;

        public ScannerNetworkAdapterManager(INetworkAdaptersManager adaptersManager, IScannerNetworkAdapterManagerActions actions)
        {
            this.adaptersManager = adaptersManager;
            this.actions = actions;

            // The adapters manager must implement INotifyPropertyChanged, or this cast throws
            // InvalidCastException.
            WeakEventManager<INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)adaptersManager, "PropertyChanged", AdaptersManagerPropertyChanged);
        }

        public INetworkAdapter SelectedAdapter { get; set; }

        public IPacketDevice SelectedDevice { get; set; }       

        /// <summary>
        /// Requires the manager to have a selected adapter whose Device is an IPacketDevice. A null
        /// selection fails at the Device access, and any other device type fails at the cast.
        /// </summary>
        public void SelectNetworkAdapter()
        {
            if (SelectedAdapter != null)
            {
                // Unsubscribes the previous adapter first, so an earlier selection stops reporting
                // status changes.
                WeakEventManager<INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)SelectedAdapter, "PropertyChanged", SelectedAdapterPropertyChanged);
            }
            SelectedAdapter = adaptersManager.SelectedAdapter;
            SelectedDevice = (IPacketDevice)SelectedAdapter.Device;
            WeakEventManager<INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.AddHandler((INotifyPropertyChanged)SelectedAdapter, "PropertyChanged", SelectedAdapterPropertyChanged);
        }

        private void SelectedAdapterPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsNetworkAvailable")
            {
                if (sender is INetworkAdapter adapter)
                {
                    // An event from an adapter that is no longer the manager's selection removes
                    // its own subscription instead of being reported.
                    if (adapter == adaptersManager.SelectedAdapter)
                        actions.NetworkAdapterStatusChanged(adapter);
                    else
                        WeakEventManager<INotifyPropertyChanged, System.ComponentModel.PropertyChangedEventArgs>.RemoveHandler((INotifyPropertyChanged)adapter, "PropertyChanged", SelectedAdapterPropertyChanged);
                }
            }
        }

        private void AdaptersManagerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedAdapter")
            {
                actions.SelectedNetworkAdapterChanged();
            }
        }
    }


}
