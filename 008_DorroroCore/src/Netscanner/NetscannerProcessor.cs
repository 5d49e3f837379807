/*
 * Translates network scanner status changes into this component's own status events and drives
 * topology and diagnostic updates when the GSDML phase finishes. A single switch handles the
 * scanner's status event. Most states just raise ScannerStatusChange, while the idle state runs a
 * fixed sequence: a pre-processing event, the topology update, the diagnostic update and a
 * post-processing event, and only then reports readiness. All handlers run synchronously inside
 * the scanner's callback.
 */
using System;
using System.Linq;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Velteza.Common.WeakReferences;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Core.Netscanner
{
   public class NetscannerProcessor
   {
      public Topology OnlineTopology { get; set; }

      private readonly INetworkScanner scanner;
      private readonly ITopologyManager topologyManager;
      private readonly IDeviceDiagnosticDataManager deviceDiagnosticDataManager;

      public NetscannerProcessor(INetworkScanner scanner, ITopologyManager topologyManager, IDeviceDiagnosticDataManager deviceDiagnosticDataManager)
      {
         this.scanner = scanner;
         // The event is named by a string, so the compiler will not catch a rename on the scanner
         // side.
         WeakEventManager.AddWeakEventListener<INetworkScanner, ScannerStatusArgs>(this.scanner, "ScannerStatusChanged", this.NetworkScanner_ScannerStatusChanged);
         this.topologyManager = topologyManager;
         this.deviceDiagnosticDataManager = deviceDiagnosticDataManager;
      }

      public bool IsScanning
      {
         get
         {
            // Reads the scanner's flag on every call; nothing is cached.
            var ret = this.scanner.IsScanning;
            return ret;
         }
      }


      private void NetworkScanner_ScannerStatusChanged(object sender, ScannerStatusArgs args)
      {
         switch(args.ScannerStatus)
         {
            // Only the first two states report the topology as not ready. States without a case
            // are ignored.
            case ScannerState.TOPOLOGY_INIT:
               this.OnScannerStatusChange(false, DorroroState.TOPOLOGY_INIT, args.IsScanning);
               break;
            case ScannerState.TOPOLOGY_DISCOVERY_RUNNING:
               this.OnScannerStatusChange(false, DorroroState.TOPOLOGY_DISCOVERY_RUNNING, args.IsScanning);
               break;
            case ScannerState.TOPOLOGY_READY_BASICINFO:
               this.OnScannerStatusChange(true, DorroroState.TOPOLOGY_READY_BASICINFO, args.IsScanning);
               break;
            case ScannerState.GSDML_UPDATING:
               // Raises only the preprocessing event; no status change is reported for this state.
               this.OnTopologyPreprocessing();
               break;
            case ScannerState.GSDML_TOPOLOGY_READY:
               // Passing through false makes the flag change to true even when it was already
               // true.
               topologyManager.OnlineTopology.IsTopologyReady = false;
               topologyManager.OnlineTopology.IsTopologyReady = true;
               break;
            case ScannerState.GSDML_DIAGNOSTICS_RUNNING:
               this.OnScannerStatusChange(true, DorroroState.GSDML_DIAGNOSTICS_RUNNING, args.IsScanning);
               break;
            case ScannerState.GSDML_CONFIGURATION_RUNNING:
               this.OnScannerStatusChange(true, DorroroState.GSDML_CONFIGURATION_RUNNING, args.IsScanning);
               break;
            case ScannerState.GSDML_IDLE:
               this.OnIdlePreprocessing();
               // The topology is updated and flagged before diagnostics are updated, and the
               // diagnostic update receives a list snapshot of the devices.
               topologyManager.UpdateGsdmlOnlineTopology();
               topologyManager.OnlineTopology.IsGsdmlUpdated = true;
               deviceDiagnosticDataManager.UpdateGsdmlDiagnosticData(topologyManager.OnlineTopology.DeviceCollection.ToList());
               this.OnIdlePostprocessing();
               // Subscribers see the idle state as GSDML_TOPOLOGY_READY, and only after the
               // post-processing event.
               this.OnScannerStatusChange(true, DorroroState.GSDML_TOPOLOGY_READY, args.IsScanning);
               break;
         }

      }

      #region Events


      public event EventHandler<StatusChangeEventArgs> ScannerStatusChange;
      public event EventHandler<EventArgs> ScannerIdlePreprocessing;
      public event EventHandler<EventArgs> ScannerIdlePostprocessing;
      public event EventHandler<EventArgs> ScannerTopologyPreprocessing;

      private void OnScannerStatusChange(bool topologyReady, DorroroState state, bool isScanning)
      {
         var statusChangeEventArgs = new StatusChangeEventArgs(topologyReady, state, isScanning);
         // Uses a null-conditional invoke, so raising the event with no subscribers does nothing.
         this.ScannerStatusChange?.Invoke(this, statusChangeEventArgs);
      }

      private void OnTopologyPreprocessing()
      {
         var args = new EventArgs();
         this.ScannerTopologyPreprocessing?.Invoke(this, args);
      }

      private void OnIdlePreprocessing()
      {
         var args = new EventArgs();
         this.ScannerIdlePreprocessing?.Invoke(this, args);
      }

      private void OnIdlePostprocessing()
      {
         var args = new EventArgs();
         this.ScannerIdlePostprocessing?.Invoke(this, args);
      }


      #endregion
   }
}
