/*
 * Reads a status record for one port through an implicit read and merges the vendor and device IDs
 * it carries into the module's port configuration, creating and adding the entry if needed. Every
 * outcome, including parse and transport failures, advances the chain. Ports updated here get
 * NewIoLinkImplementation set, which makes IolCallIndexSelector return 46080 for them.
 */
using System;
using System.Linq;

using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Domain;
using Dorroro.Domain;

using Velteza.Scanner.Domain.Interfaces;
using Velteza.Scanner.Processing.Domain;

using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.PnioCm.IoLink;

namespace Dorroro.Core.IoLink.Phases
{
   internal class IolPortStatusReadPhase: IolPhaseBase
   {
      private readonly uint portNumber;
      private readonly IVendorTableManager vendorManager;

      public IolPortStatusReadPhase(ICommunicationManager cm, IVendorTableManager vendorManager, IDevice device, IModule module, uint portNumber)
         : base(cm, device, module)
      {
         this.vendorManager = vendorManager;
         this.portNumber = portNumber;
      }

      public override void Process()
      {
         var api = this.module.Api;
         // The index is 0xB200 plus the port number; for example, port 3 gives 0xB203.
         var index = (int)(0xB200 + this.portNumber);

         var slotNumber = this.module.SlotNumber;
         var subslotNumber = (int)1;

         this.cm.GetGenericImplicitRecord(this.ticket, this.device, (int)api, (int)slotNumber, subslotNumber, index, string.Empty);
      }

      public override void CommunicationFinished(CommunicationFinishedEventArgs e)
      {
         var datagram = e.Response.ResponsePacket.Ethernet as EthernetDatagram;
         var dt = datagram.IpV4.Udp.Rpc.PnioCmImplicitRead.RecordData;
         PortStatusRead psr = null;
         try
         {
            psr = new PortStatusRead(dt);
         }
         catch (Exception) { }

         if (psr != null)
         {
            // Ports are matched by number. A missing port gets a fresh configuration, which is
            // added below.
            var port = this.module.PortConfigurations.FirstOrDefault(p => p.PortNumber == this.portNumber) ??
                       new PortConfiguration();

            // When the vendor changes, information held for the previous vendor is cleared before
            // the new IDs are written.
            if (port.VendorId != psr.VendorId)
               port.ClearInformation();

            port.PortNumber = this.portNumber;
            port.VendorId = (uint)psr.VendorId;
            port.DeviceId = psr.DeviceId;
            port.NewIoLinkImplementation = true;
            port.VendorName = this.vendorManager.GetIoLinkVendorInfo((int)port.VendorId).CompanyName;

            // Skips the add when the configuration came from the existing list, which avoids a
            // duplicate entry.
            if (!this.module.PortConfigurations.Contains(port))
            {
               this.module.PortConfigurations.Add(port);
            }
            this.module.IsPortConfigurationAvailable = true;
            this.module.IsPortConfigurationReadable = true;
            this.NextPhase.Progress();
         }
         else
         {
            this.NextPhase.Progress();
         }
         
      }

      public override void CommunicationFailed(CommunicationFailureEventArgs e)
      {
         this.NextPhase.Progress();
      }
   }
}
