/*
 * Decides whether a device's interfaces and ports fit a switch description. It first pairs
 * interfaces by XId; if that pass fails for any reason, it pairs them by list position instead.
 * Each interface pair is then checked port by port on physical port type. Without the two flags,
 * the description only needs at least as many interfaces or ports as the device; each flag demands
 * exactly as many.
 */
using System;
using System.Linq;

using Sinetplan.Domain.Network;
using Sinetplan.Domain.SwitchDescriptions;

namespace Sinetplan.Domain.Helpers
{
   public static class PortsAndInterfacesComparator
   {
      public static bool ComparePortsAndInterfaces(IAnpDevice device, IAnpSwitchDescription switchDescription,
         bool numOfInterfacesEquality = false, bool numOfPortsEquality = false)
      {
         // Null arguments throw only from the XId pass, so the order-based fallback never receives
         // a null.
         bool res = ComparePortsAndInterfacesBasedOnXid(device, switchDescription, numOfInterfacesEquality,
            numOfPortsEquality);

         if (!res)
         {
            res = ComparePortsAndInterfacesBasedOnOrder(device, switchDescription, numOfInterfacesEquality,
               numOfPortsEquality);
         }

         return res;
      }

      private static bool ComparePortsAndInterfacesBasedOnXid(IAnpDevice device,
         IAnpSwitchDescription switchDescription, bool numOfInterfacesEquality = false,
         bool numOfPortsEquality = false)

      {
         if (device == null)
         {
            throw new ArgumentNullException(nameof(device));
         }

         if (switchDescription == null)
         {
            throw new ArgumentNullException(nameof(switchDescription));
         }

         // A device or description with any missing XId cannot be matched by id; returning false
         // passes the work to the order-based comparison.
         if (device.Interfaces.Any(i => string.IsNullOrEmpty(i.XId)))
         {
            return false;
         }

         if (switchDescription.InterfaceList.Any(i => string.IsNullOrEmpty(i.XId)))
         {
            return false;
         }

         if (device.Interfaces.Count > switchDescription.InterfaceList.Count)
         {
            return false;
         }

         if (numOfInterfacesEquality)
         {
            if (device.Interfaces.Count != switchDescription.InterfaceList.Count)
            {
               return false;
            }
         }

         // A device with no interfaces passes this check, unless numOfInterfacesEquality requires
         // the description to be empty too.
         bool res = true;
         // Does not stop at the first failure. The result is false if any device interface has no
         // description interface with the same XId (compared case-insensitively), or if its ports
         // do not fit.
         foreach (IAnpInterface devInterface in device.Interfaces)
         {
            AnpSwitchInterface i = switchDescription.InterfaceList.FirstOrDefault(sdInterface =>
               string.Equals(sdInterface.XId, devInterface.XId, StringComparison.InvariantCultureIgnoreCase));
            if (i == null)
            {
               res = false;
            }
            else
            {
               if (!CompareInterfaces(i, devInterface, numOfPortsEquality))
               {
                  res = false;
               }
            }
         }

         return res;
      }

      private static bool ComparePortsAndInterfacesBasedOnOrder(IAnpDevice device,
         IAnpSwitchDescription switchDescription, bool numOfInterfacesEquality = false,
         bool numOfPortsEquality = false)
      {
         bool res = true;
         int devInterfacesCount = device.Interfaces.Count;
         // Example: 2 device interfaces against 3 description interfaces pass without the flag and
         // compare indices 0 and 1, leaving index 2 unused; with the flag the counts differ and
         // the result is false.
         if (!numOfInterfacesEquality && switchDescription.InterfaceList.Count >= devInterfacesCount ||
             numOfInterfacesEquality && switchDescription.InterfaceList.Count == devInterfacesCount)
         {
            for (int i = 0; i < devInterfacesCount; i++)
            {
               AnpSwitchInterface sdInterface = switchDescription.InterfaceList[i];
               IAnpInterface devInterface = device.Interfaces[i];
               res = CompareInterfaces(sdInterface, devInterface, numOfPortsEquality);
               if (!res)
               {
                  return false;
               }
            }
         }

         else
         {
            res = false;
         }


         return res;
      }

      private static bool CompareInterfaces(AnpSwitchInterface interface01, IAnpInterface interface02,
         bool numOfPortsEquality = false)
      {
         bool res = true;

         if (!numOfPortsEquality && interface01.PortList.Count >= interface02.Ports.Count ||
             numOfPortsEquality && interface01.PortList.Count == interface02.Ports.Count)
         {
            // Ports are paired by index. A description port that is a bus adapter accepts any
            // device port type.
            for (int i = 0; i < interface02.Ports.Count; i++)
            {
               if (!ComparePorts(interface01.PortList[i].PortType, interface02.Ports[i].Type) &&
                   !interface01.PortList[i].IsBusAdapter)
               {
                  res = false;
               }
            }
         }

         else
         {
            res = false;
         }

         return res;
      }

      /// <summary>
      /// Only RJ45, POF and FO are restricted: RJ45 needs copper, POF and FO need fibre optic.
      /// Every other device port type matches anything.
      /// </summary>
      private static bool ComparePorts(SnpPortType sdPort, PortType devPort)
      {
         bool res;
         switch (devPort)
         {
            case PortType.RJ45:
               res = sdPort == SnpPortType.Copper;
               break;
            case PortType.POF:
            case PortType.FO:
               res = sdPort == SnpPortType.FO;
               break;
            default:
               res = true;
               break;
         }

         return res;
      }
   }
}
