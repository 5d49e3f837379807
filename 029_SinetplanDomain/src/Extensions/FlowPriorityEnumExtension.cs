/*
 * Maps FlowPriority to and from the text used in CSV files, and picks the IP protocols offered for
 * each priority. BestEffort is written and read as "NRT"; every other value is written as its enum
 * name.
 */
using System;
using System.Collections.Generic;

namespace Sinetplan.Domain.Extensions
{
   public static class FlowPriorityEnumExtension
   {
      public static string ToCsvString(this FlowPriority flowPriority) =>
         flowPriority == FlowPriority.BestEffort ? "NRT" : flowPriority.ToString();

      public static bool TryParseCsv(string trafficClass, out FlowPriority flowPriority)
      {
         if ("NRT" == trafficClass)
         {
            flowPriority = FlowPriority.BestEffort;

            return true;
         }

         // Any other text goes to Enum.TryParse, which is case-sensitive in this overload and also
         // accepts numeric strings.
         return Enum.TryParse(trafficClass, out flowPriority);
      }

      /// <summary>
      /// Every list starts with UNKNOWN. RtClass1 adds DCP, HSYNC, PNIO and PTCP, RtClass2 and
      /// RtClass3 add only PNIO, and any other priority adds ARP, TCP and UDP. A new list is built
      /// on each call, so callers may change it.
      /// </summary>
      public static List<IpProtocol> GetIpProtocols(this FlowPriority flowPriority)
      {
         if (flowPriority == FlowPriority.RtClass1)
         {
            return new List<IpProtocol> { IpProtocol.UNKNOWN, IpProtocol.DCP, IpProtocol.HSYNC, IpProtocol.PNIO, IpProtocol.PTCP };
         }

         if (flowPriority == FlowPriority.RtClass2 || flowPriority == FlowPriority.RtClass3)
         {
            return new List<IpProtocol> { IpProtocol.UNKNOWN, IpProtocol.PNIO };
         }

         return new List<IpProtocol> { IpProtocol.UNKNOWN, IpProtocol.ARP, IpProtocol.TCP, IpProtocol.UDP };
      }
   }
}
