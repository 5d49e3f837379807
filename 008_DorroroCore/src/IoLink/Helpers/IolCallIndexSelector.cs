/*
 * Chooses the record index for IO-Link call reads and writes. The port's NewIoLinkImplementation
 * flag is checked before the module's manufacturer ID.
 */
using System;
using Dorroro.Domain;

namespace Dorroro.Core.IoLink.Helpers
{
   public static class IolCallIndexSelector
   {
      public static int GetIndex(IModule iolModule, PortConfiguration port)
      {
         if (port.NewIoLinkImplementation)
         {
            return 46080;//0xB400
         }

         // The match ignores case, so "0x002a" also yields 227. Any other ID yields 255.
         if (!iolModule.IMRecord.ManufacturerID.Equals("0x002A", StringComparison.InvariantCultureIgnoreCase))
         {
            return 255;//0xFF
         }

         return 227;
      }
   }
}
