using System.Linq;
using System.Text;
using PcapDotNet.Packets.PnioCm;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Domain;
using Velteza.Scanner.Domain;

namespace Dorroro.Core.CommunicationManager
{
    /// <summary>
    /// Reads the I&amp;M0 record of the module at Slot and stores its order number, serial number
    /// and identification data on that module.
    /// </summary>
    internal class DeviceImReader : DeviceRecordReader
    {
        #region Constructors
        /// <summary>
        /// Constructs a new <pre>DeviceImReader</pre> instance
        /// </summary>
        /// <param name="device">The scanner device instance asking for record data</param>
        /// <param name="api"> The API of the record data reading</param>
        /// <param name="slot"> The slot of the record data reading</param>
        /// <param name="subslot"> The subslot of the record data reading</param>
        /// <param name="index"> The index of the record data reading</param>
        /// <param name="ticket">A communication ticket used to track and fire all events related to these device data reading</param>
        public DeviceImReader(IDevice device, int api, int slot, int subslot, int index, CommunicationTicket ticket, bool forceRefresh)
        {
            Device   = device;
            Api      = api;
            Slot     = slot;
            Subslot  = subslot;
            Index    = index;
            Ticket   = ticket;
            Callback = FrameCallback;

            ForceRefresh = forceRefresh;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The callback method from the wincap when a frame was received and pass the filter validation.
        /// </summary>
        /// <param name="scannerResponse">The response packet</param>
        private void FrameCallback(ScannerResponse scannerResponse)
        {
            // This is set before any parsing, so it is already true if a later step throws.
            ReadFinished = true;
            IDevice iDevice = (Device as IDevice);
                var itemResponse  = scannerResponse.ResponsePacket.Ethernet.IpV4.Udp.Rpc.PnioCmImplicitRead;
                if (iDevice != null)
                {
                    // The module is found by ModuleIndex equal to Slot. Without a match nothing is
                    // updated, but the finished event is still raised.
                    var iModule = iDevice.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                    if (iModule != null)
                    {
                        if (itemResponse.ReadResHeader.RecordDataLength != 0)
                        {
                            var im0Record = itemResponse.Im0Record;
                            if (im0Record != null)
                            {
                                // Here NUL characters are removed and the ends trimmed, while
                                // IMRecord below replaces every control character with a space and
                                // does not trim. For example, "6ES7\0\0" gives "6ES7" here and
                                // "6ES7  " in IMRecord.
                                iModule.OrderNumber  = im0Record.OrderId.Replace("\0", string.Empty).Trim();
                                iModule.SerialNumber = im0Record.SerialNumber.Replace("\0", string.Empty).Trim();
                                // Vendor and profile IDs are formatted as four uppercase hex
                                // digits, for example 42 gives "002A".
                                iModule.IMRecord = new IMData
                                                   { 
                                                        OrderID            =  ReplaceNonPrintableCharacters(im0Record.OrderId, ' ') ,
                                                        SerialNumber       =  ReplaceNonPrintableCharacters(im0Record.SerialNumber, ' '),
                                                        HardwareRevision   =  im0Record.HardwareRevision,
                                                        SoftwareRevision   =  im0Record.SwRevision,
                                                        IMVersion          =  im0Record.ImVersion,
                                                        ManufacturerID     =  im0Record.VendorId.ToString("X4"),
                                                        RevisionCounter    =  im0Record.RevisionCounter.ToString(),
                                                        ProfileID          =  im0Record.ProfileId.ToString("X4"),
                                                        ProfileDetails     =  im0Record.ProfileSpecificType.ToString(),
                                                        IMSupported        =  im0Record.ImSupported
                                                   };
                            }
                        }
                        else
                        {
                            // A zero-length record marks the module as not supporting I&M records.
                            iModule.IsImRecordSupported = false;
                        }
                    }
                }

            ReadSuccessfuly = true;
            IsFinished    = true;

            NotifyCommunicationFinished(scannerResponse);
        }

        /// <summary>
        /// Notify all subscribers that communication of the Im record data failed
        /// </summary>
        /// <param name="type">Failure type</param>
        internal override void NotifyCommunicationFailure(FailureType type)
        {
            // Both notifications raise their event only when Device is an IDevice. Module may be
            // null in the event.
            IDevice iDevice = (Device as IDevice);
            if (iDevice != null)
            {
                IModule iModule = iDevice.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                if (iModule != null)
                {
                    iModule.IsImRecordSupported = false;
                }
                CommunicationFailureEventArgs failureEventArgs = new CommunicationFailureEventArgs
                                                                 {
                                                                     TypeOfFailure = type,
                                                                     Device        = Device,
                                                                     Module        = iModule,
                                                                     OperationType = Operation.IMDataRead,
                                                                     Ticket        = Ticket
                                                                 };
                OnCommunicationFailure(failureEventArgs);
            }
        }

        /// <summary>
        /// Notify all subscribers that communication finished
        /// </summary>
        /// <param name="scannerResponse">Response packet</param>
        internal override void NotifyCommunicationFinished(ScannerResponse scannerResponse)
        {
            IDevice iDevice = (Device as IDevice);
            if (iDevice != null)
            {
                IModule iModule = iDevice.Modules.FirstOrDefault(m => m.ModuleIndex == Slot);
                if (iModule != null)
                {
                    // A finished notification sets this flag to false on the module only when no
                    // record is stored on it.
                    if (iModule.IMRecord == null)
                    {
                        iModule.IsImRecordSupported = false;
                    }
                }
                CommunicationFinishedEventArgs finishedEventArgs = new CommunicationFinishedEventArgs
                                                                   {
                                                                       Device        = Device,
                                                                       Module        = iModule,
                                                                       OperationType = Operation.IMDataRead,
                                                                       Response      = scannerResponse,
                                                                       Ticket        = Ticket
                                                                   };
                OnCommunicationFinished(finishedEventArgs);
            }
      }

        /// <summary>
        /// Replaces every control character of the given text with the given character
        /// </summary>
        /// <param name="s">The text to clean</param>
        /// <param name="replaceWith">The character used instead of a control character</param>
        /// <returns>The cleaned text</returns>
        public static string ReplaceNonPrintableCharacters(string s, char replaceWith)
        {
            // The output has the same length as the input, and a null input throws. The byte cast
            // keeps only the low 8 bits, so a character such as U+0100 (low byte 0) is also
            // replaced.
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char character = s[i];
                if ((byte)character < 32)
                {
                    result.Append(replaceWith);
                }
                else
                {
                    result.Append(character);
                }
            }
            return result.ToString();
        }
        #endregion
    }
}
