using System;
using System.Collections.Generic;
using System.Linq;

using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.DataProcessors;
using Dorroro.Core.IoLink.Interfaces;
using Dorroro.Core.IoLink.Phases;
using Dorroro.Domain;

using PcapDotNet.Packets.PnioCm.IoLink.Enums;

using Velteza.Gsdml.Domain;

namespace Dorroro.Core.IoLink.Factories
{
   /// <summary>
   /// Builds the phase chains that read the IO-Link devices at the ports of a device's IO-Link
   /// masters.
   /// </summary>
   public class IolCallPhaseFactory
   {
      private readonly ICommunicationManager cm;
      private readonly IVendorTableManager vendorManager;

      public IolCallPhaseFactory(ICommunicationManager cm, IVendorTableManager vendorManager)
      {
         this.cm = cm ?? throw new ArgumentNullException(nameof(cm));
         this.vendorManager = vendorManager ?? throw new ArgumentNullException(nameof(vendorManager));
      }

      /// <summary>
      /// Reads the port configuration records of the masters, then calls the ports found; a device
      /// without the records is read the new way instead.
      /// </summary>
      public IIolPhase CreateOldIoLinkPhases(IDevice device)
      {
         var master = IoLinkMasters(device).FirstOrDefault();
         if (master == null)
         {
            return new EndPhase();
         }

         var start = new IolPortConfigurationReadPhase(this.cm, device, master, this);
         start.RegisterNextPhase(new GenerateIolCallsPhase(device, this));
         return start;
      }

      /// <summary>
      /// Reads the status of each port of each master (one port per channel), then calls the ports
      /// found.
      /// </summary>
      public IIolPhase CreateNewIoLinkPhases(IDevice device)
      {
         IIolPhase start = new EmptyPhase();
         var last = start;
         foreach (var module in IoLinkMasters(device))
         {
            for (uint port = 1; port <= (module.Channels?.Count ?? 0); port++)
            {
               last = last.RegisterNextPhase(new IolPortStatusReadPhase(this.cm, this.vendorManager, device, module, port));
            }
         }

         last.RegisterNextPhase(new GenerateIolCallsPhase(device, this));
         return start;
      }

      /// <summary>
      /// One write and read of an IO-Link call per identification index and port with a device;
      /// the last read closes the connection.
      /// </summary>
      public IIolPhase CreateIolCalls(IDevice device)
      {
         var dataProcessor = new IolCallDataProcessor();
         IIolPhase start = new EmptyPhase();
         var last = start;
         foreach (var module in IoLinkMasters(device))
         {
            foreach (var port in module.PortConfigurations.Where(p => p.VendorId != 0).ToList())
            {
               foreach (EIolIndex index in Enum.GetValues(typeof(EIolIndex)))
               {
                  last = last.RegisterNextPhase(new IolCallWriteRecordPhase(this.cm, device, module, port, index));
                  last = last.RegisterNextPhase(new IolCallReadRecordPhase(this.cm, device, module, port, dataProcessor));
               }
            }
         }

         last.CloseConnection = true;
         last.RegisterNextPhase(new EndPhase());
         return start;
      }

      private static IEnumerable<IModule> IoLinkMasters(IDevice device)
      {
         return device.Modules.Where(m => m.Category == ModuleCategory.IOLinkMaster).ToList();
      }
   }
}
