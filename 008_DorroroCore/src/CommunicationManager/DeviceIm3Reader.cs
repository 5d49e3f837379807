/*
 * Reads an IM3 record for one module and stores its descriptor text in that module's IMRecord. The
 * constructor takes the full record address and installs FrameCallback as the response handler.
 * FrameCallback takes the implicit-read part of the reply, finds the module whose ModuleIndex
 * equals Slot, and writes the descriptor only when the record holds data. It then marks the read
 * finished and successful and raises CommunicationFinished. Both events carry the matched module,
 * which may be null, and are raised only when Device is an IDevice.
 */
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;
using System;
using System.Linq;
using System.Text;
using Dorroro.Common.CommunicationManager;

namespace Dorroro.Core.CommunicationManager
{
    internal class DeviceIm3Reader : DeviceRecordReader
    {
        public DeviceIm3Reader(IDevice device, int api, int slot, int subslot, int index, CommunicationTicket ticket)
        {
            Device = device;
            Api = api;
            Slot = slot;
            Subslot = subslot;
            Index = index;
            Ticket = ticket;
            Callback = FrameCallback;
        }

        private void FrameCallback(ScannerResponse scannerResponse)
        {
            ReadFinished = true;
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            var iRecord = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;
            if (deviceInterface != null)
            {
                var module = deviceInterface.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                // With no module at Slot, or an empty record, Descriptor keeps its previous value,
                // but success is still reported.
                if (module != null)
                    if (iRecord.ReadResHeader.RecordDataLength > 0)
                    {
                        var result = iRecord.Im3Record;
                        if (result != null)
                            module.IMRecord.Descriptor = ReplaceNonPrintableCharacters(result.ImDescriptor, ' ');
                    }
            }
            // Setting these flags before notifying lets handlers rely on the final state.
            ReadSuccessfuly = true;
            IsFinished = true;
            NotifyCommunicationFinished(scannerResponse);
        }

        internal override void NotifyCommunicationFailure(FailureType type)
        {
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            if (deviceInterface != null)
            {
                // The module may be null here and is reported as such.
                var module = deviceInterface.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                var args = new CommunicationFailureEventArgs();
                args.TypeOfFailure = type;
                args.Device = Device;
                args.Module = module;
                args.OperationType = Operation.ReadModuleIm3Record;
                args.Ticket = Ticket;
                OnCommunicationFailure(args);
            }
        }

        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            IDevice deviceInterface = null;

            if (Device is IDevice)
                deviceInterface = Device as IDevice;

            if (deviceInterface != null)
            {
                var module = deviceInterface.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                var args = new CommunicationFinishedEventArgs();
                args.Device = Device;
                args.Module = module;
                args.OperationType = Operation.ReadModuleIm3Record;
                args.Response = scannerResponse;
                args.Ticket = Ticket;
                OnCommunicationFinished(args);
            }
        }

        /// <summary>
        /// Replace all non printable characters in string with the specified char
        /// </summary>
        public static string ReplaceNonPrintableCharacters(string s, char replaceWith)
        {
            var result = new StringBuilder();
            // Each char is cast to byte and compared with 32. Chars below it are swapped for
            // replaceWith and the rest are kept, so "X\0\0" with ' ' gives "X  ". A null s throws
            // NullReferenceException at s.Length.
            for (int i = 0; i < s.Length; i++)
            {
                var ch = s[i];
                if ((byte)ch < 32)
                {
                    result.Append(replaceWith);
                }
                else
                {
                    result.Append(ch);
                }
            }
            return result.ToString();
        }
    }
}
