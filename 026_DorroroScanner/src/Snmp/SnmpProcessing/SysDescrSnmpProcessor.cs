/*
 * Parses the device description text (1.3.6.1.2.1.1.1) into the device type and identification
 * data. The text is split on ", " and fields are located relative to the first field that contains
 * "HW". The field two before it gives the device type and the field one before it the order ID;
 * the "HW" field gives the hardware version, and the next two give the firmware version and the
 * serial number. Identification fields are written only when no module of the device has an IM
 * record, and the device type only while it is still empty.
 */
using Lextm.SharpSnmpLib;
using Dorroro.Scanner.Snmp.SnmpProcessing.Domain;
using Dorroro.Scanner.Utilities.Extensions;
using Velteza.Scanner.Domain.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorroro.Scanner.Snmp.SnmpProcessing
{
    public class SysDescrSnmpProcessor : SnmpMessageProcessor
    {
        public SysDescrSnmpProcessor(ISnmpScanData snmpScanData)
        : base(snmpScanData)
        {
        }


        public override bool IsValid(ISnmpResponse message)
        {
            return message.Oid.ValidateSnmpOid("1.3.6.1.2.1.1.1");
        }

        public override void ProcessMessage(IScannerDevice device, ISnmpResponse message)
        {
            var v = message.Variable;

            if (v.Data.TypeCode == SnmpType.OctetString)
            {

                // Example: "A, B, OrderId: X1, HW: Version 2, FW: V1.2.3, SN: S9" has "HW" at
                // index 3 and gives type "B", order "X1", hardware "2", firmware "V1.2.3" and
                // serial "S9".
                var list = v.Data.ToString().Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // Split already drops empty entries; this loop also removes entries that are only
                // whitespace. It iterates a copy so the list can be changed inside the loop.
                foreach (var value in list.ToList())
                {
                    if (string.IsNullOrEmpty(value.Trim()))
                    {
                        list.Remove(value);
                    }
                }

                // Any exception during parsing is swallowed, and fields assigned before it keep
                // their new values.
                try
                {
                    // When no field contains "HW", index 3 is assumed, so the type is read from
                    // index 1 and the order ID from index 2.
                    int indexOfModel = list.FirstOrDefault(p => p.Contains("HW")) is string foundKey ? list.IndexOf(foundKey) : 3;
                    int indexOfOrder = indexOfModel - 2;
                    int indexOfHw = indexOfModel - 1;
                    int indexOfFw = indexOfModel + 1;
                    int indexOfSn = indexOfModel + 2;

                    // Only the type and order ID lookups check for a negative index. With "HW" in
                    // the first field, they get -2 and -1 and so keep their old values.
                    device.DeviceType = string.IsNullOrEmpty(device.DeviceType) && indexOfOrder < list.Count && indexOfOrder >= 0 ? list[indexOfOrder].Trim() : device.DeviceType;
                    
                    var hasImRecord = device.ScannerModules.Any(p => p.IsImRecordAvailable);
                    if (!hasImRecord)
                    {
                        device.ImData.OrderID = indexOfHw < list.Count && indexOfHw >= 0 ? list[indexOfHw].Replace("OrderId:", "").Trim() : device.ImData.OrderID;
                        device.ImData.HardwareRevision = indexOfModel < list.Count ? ParseHardwareVersion(list[indexOfModel]) : device.ImData.HardwareRevision;
                        device.ImData.SoftwareRevision = indexOfFw < list.Count ? ParseSoftwareVersion(list[indexOfFw]) : device.ImData.SoftwareRevision;
                        device.ImData.SerialNumber = indexOfSn < list.Count ? string.Join(" ", list[indexOfSn].Replace("SN:", "").Trim()) : device.ImData.SerialNumber;
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        /// <summary>
        /// Strips "HW:", the word Version and all spaces, so "HW: Version 2" gives "2". When the
        /// result contains a V and its part before the first dot is longer than one character, only
        /// that part without its first character is kept, so "V3.1" gives "3".
        /// </summary>
        private string ParseHardwareVersion(string origHwVersion)
        {
            var result = origHwVersion.Replace("HW:", "").
                Replace("Version", "").
                Replace(" ", "").
                Trim().Split(' ').Last();
            if (result.Contains("V") && result.Split('.').First().Length > 1)
            {
                result = result.Split('.').First().Substring(1);
            }

            return result;
        }

        /// <summary>
        /// Strips "FW:", "SW:" and Version, turns spaces into dots, joins a leading V or R to the
        /// numbers, and rebuilds the numeric parts. For example, "FW: V 1.02.3" becomes "V.1.02.3",
        /// then "V1.02.3", then letter V with parts 1, 02 and 3, giving "V1.2.3".
        /// </summary>
        private string ParseSoftwareVersion(string origSwVersion)
        {
            var result = origSwVersion.Replace("FW:", "").
                        Replace("SW:", "").
                        Replace("Version", "").
                        Trim().Replace(" ", ".").
                        Trim();


            result = result.Replace("V.", "V");
            result = result.Replace("R.", "R");
            // An empty result makes Substring(0, 1) throw, and the try block in ProcessMessage
            // absorbs that.
            var startLetter = result.Substring(0, 1);
            if (!char.IsLetter(startLetter[0]))
                startLetter = "";
            var numbers = result.Substring(startLetter.Length).Split('.');
            if (numbers.Length > 1)
            {
                var intList = new List<int>();
                foreach (var number in numbers)
                {
                    // Parts that are not whole numbers are dropped, so "2.1a.3" gives "2.3"; text
                    // with no dot is returned unchanged.
                    if (int.TryParse(number, out int result1))
                        intList.Add(result1);
                }
                result = String.Format("{0}{1}", startLetter, String.Join(".", intList));
            }

            return result;
        }
    }
}
