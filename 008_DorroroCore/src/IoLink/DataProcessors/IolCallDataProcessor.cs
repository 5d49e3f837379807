using System.Text;

using Dorroro.Core.IoLink.Interfaces;
using Dorroro.Domain;

using PcapDotNet.Packets.PnioCm.IoLink;
using PcapDotNet.Packets.PnioCm.IoLink.Enums;

namespace Dorroro.Core.IoLink.DataProcessors
{
   /// <summary>
   /// Keeps the identification text an IO-Link call read under its index in the port's
   /// configuration.
   /// </summary>
   internal class IolCallDataProcessor: IIolCallDataProcessor
   {
      public void Process(IolCallRead data, PortConfiguration port)
      {
         var text = Encoding.UTF8.GetString(data.Data).TrimEnd('\0');
         switch ((EIolIndex)data.Index)
         {
            case EIolIndex.VendorName:
               port.VendorName = text;
               break;
            case EIolIndex.VendorText:
               port.VendorText = text;
               break;
            case EIolIndex.ProductName:
               port.ProductName = text;
               break;
            case EIolIndex.ProductId:
               port.ProductId = text;
               break;
            case EIolIndex.ProductText:
               port.ProductText = text;
               break;
            case EIolIndex.SerialNumber:
               port.SerialNumber = text;
               break;
            case EIolIndex.HardwareRevision:
               port.HardwareRevision = text;
               break;
            case EIolIndex.FirmwareRevision:
               port.FirmwareRevision = text;
               break;
            case EIolIndex.ApplicationSpecificTag:
               port.ApplicationSpecificTag = text;
               break;
         }
      }
   }
}
