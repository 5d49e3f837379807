/*
 * Reads an IO-Link call result record from a module's port and hands a decoded result to the data
 * processor before advancing the chain. Negative acknowledgements and unparsable replies are
 * retried a limited number of times, while transport failures skip straight to the next phase. The
 * record index comes from IolCallIndexSelector, the same selector the write phase uses.
 */
using System;
using System.Linq;
using System.Threading;

using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Domain;
using Dorroro.Core.IoLink.Helpers;
using Dorroro.Core.IoLink.Interfaces;
using Dorroro.Domain;
using Velteza.Scanner.Domain.Interfaces;

using PcapDotNet.Packets.Ethernet;
using PcapDotNet.Packets.PnioCm.IoLink;

namespace Dorroro.Core.IoLink.Phases
{
   internal class IolCallReadRecordPhase: IolPhaseBase
   {
      private readonly IIolCallDataProcessor dataProcessor;
      private readonly PortConfiguration port;
      /// <summary>
      /// Remaining retries. It starts at 5 per instance and is never reset, so the phase allows at
      /// most five retries over its lifetime.
      /// </summary>
      private ushort attempts;

      public IolCallReadRecordPhase(ICommunicationManager cm, IDevice device, IModule module, PortConfiguration port, IIolCallDataProcessor dataProcessor)
         : base(cm, device, module)
      {
         this.dataProcessor = dataProcessor;
         this.port = port;
         this.attempts = 5;

      }

      public override void Process()
      {
         var api = this.module.Api;
         var index = IolCallIndexSelector.GetIndex(this.module, this.port);

         var slotNumber = this.module.SlotNumber;
         var subslotNumber = (int)1;
         // The subslot is fixed at 1, and the last argument is the inverse of CloseConnection.
         this.cm.GetGenericRecord(this.ticket, this.device, (int)api, (int)slotNumber, subslotNumber, index, string.Empty, !this.CloseConnection);
      }

      public override void CommunicationFinished(CommunicationFinishedEventArgs e)
      {
         var datagram = e.Response.ResponsePacket.Ethernet as EthernetDatagram;
         var content = datagram.IpV4.Udp.Rpc.PnioRead.PnioReadRes.Values.FirstOrDefault();
         IolCallRead iordl = null;
         try
         {
            iordl = new IolCallRead(content);
         }
         catch (ArgumentException) { }

         if (iordl != null && iordl.Status != PcapDotNet.Packets.PnioCm.Enums.EDeviceReadRecordResStatus.NegativeAcknowledge)
         {
            this.dataProcessor.Process(iordl, this.port);
            this.NextPhase.Progress();
         }
         else
         {
            if (this.attempts > 0)
            {
               --this.attempts;
               // Waits 10 ms between retries. Thread.Sleep blocks the thread running this
               // callback.
               Thread.Sleep(10);
               this.Progress();
            }
            else
            {
               // Once the retries run out, the result is dropped and the chain continues.
               this.NextPhase.Progress();
            }
         }
      }

      public override void CommunicationFailed(CommunicationFailureEventArgs e)
      {
         this.NextPhase.Progress();
      }
      

   }
}
