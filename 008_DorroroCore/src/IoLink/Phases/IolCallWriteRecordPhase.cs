/*
 * Writes an IO-Link call request for one port into a module record, then advances the chain
 * whether the write succeeds or fails. The request is an eight-byte buffer built from fixed codes,
 * the port number and the first two bytes of the call index.
 */
using System.Threading;

using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Core.IoLink.Domain;
using Dorroro.Core.IoLink.Helpers;
using Dorroro.Domain;

using Velteza.Common.Extensions;
using Velteza.Scanner.Domain.Interfaces;

using PcapDotNet.Packets.PnioCm.IoLink.Enums;

namespace Dorroro.Core.IoLink.Phases
{
   internal class IolCallWriteRecordPhase: IolPhaseBase
   {
      private readonly PortConfiguration port;
      /// <summary>
      /// Held as a ushort and converted to bytes for the request, which uses the first two of those
      /// bytes.
      /// </summary>
      private readonly ushort iolCallIndex;

      public IolCallWriteRecordPhase(ICommunicationManager cm, IDevice device, IModule module, PortConfiguration port, EIolIndex index)
         : base(cm, device, module)
      {
         this.port = port;
         this.iolCallIndex = (ushort)index;
      }

      public override void Process()
      {
         // Equals the number of entries in costumData below.
         const byte dataLength = 8;
         const byte functionCode = 254;
         const byte iolFuncID = 74;
         const byte oldIolWaitFlag = 0;

         var data = this.iolCallIndex.ToBytes(false);

         var costumData = new byte[]
            {
               dataLength, 
               (byte)this.port.PortNumber,
               functionCode,
               iolFuncID,
               0x03,
               data[0], 
               data[1], 
               oldIolWaitFlag
            };

         var api = this.module.Api;
         // Uses the same selector as the read phase, so reads and writes for a port target the
         // same record index.
         var index = IolCallIndexSelector.GetIndex(this.module, this.port);

         var slotNumber = this.module.SlotNumber;
         var subslotNumber = (int)1;
         

         this.cm.SetGenericRecord(this.ticket, this.device, (int)api, (int)slotNumber, subslotNumber, index, costumData, string.Empty, !this.CloseConnection);
      }

      public override void CommunicationFinished(CommunicationFinishedEventArgs e)
      {
         // Pauses 20 ms before moving on. This blocks the callback thread.
         Thread.Sleep(20);
         this.NextPhase.Progress();
      }

      public override void CommunicationFailed(CommunicationFailureEventArgs e)
      {
         // A failed write is not retried.
         this.NextPhase.Progress();
      }
   }
}
