/*
 * Writes the IM1, IM2 and IM3 records, built from the text fields in Data, to the selected device
 * through ICommunicationManager, with one SetGenericRecord call per record and one shared ticket
 * for all of them. Set sends all three when a device is present and then closes the window; each
 * per-record command sends one record. imCount counts outstanding writes: every send increments
 * it, and every CommunicationFinished carrying the shared ticket decrements it. When the count
 * reaches zero, the slot number in the write response picks a module of the last-written device,
 * and that module's IM records are requested.
 */
using System;
using System.Net.NetworkInformation;
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using System.Windows.Input;
using PcapDotNet.Packets.Dns;
using PcapDotNet.Packets.PnioCm;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using System.Linq;
using Dorroro.Common;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using Dorroro.Common.Events;
using System.Windows.Threading;
using Velteza.Network.Communication.Utilities;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    public class ImRecordsViewModel : ViewModelBase
    {
        private ICommand setCommand;
        private ICommand cancelCommand;
        private ICommand setIm1RecordCommand;
        private ICommand setIm2RecordCommand;
        private ICommand setIm3RecordCommand;
        /// <summary>
        /// Subslot used when the device has no ImRecordConfiguration. The locals named subslot in
        /// the SetIm methods shadow this field.
        /// </summary>
        private readonly ushort subslot = 1;
        private readonly int api;
        private ICommunicationManager communicationManager;
        /// <summary>
        /// Writes still waiting for a CommunicationFinished with the shared ticket; the module read
        /// is requested when this count reaches zero or below.
        /// </summary>
        private int imCount = 0;
        /// <summary>
        /// Device of the most recent write, kept so the completion handler works on it even if
        /// Data.Device changes in the meantime.
        /// </summary>
        private IDevice oldDevice;

        private ImRecordsDataViewModel data;
        /// <summary>
        /// One ticket reused for every write; the completion handler uses it to tell these writes
        /// apart from other traffic.
        /// </summary>
        private CommunicationTicket ticket;

        public event EventHandler<EventArgs> CloseWindow;

        public ImRecordsViewModel(ICommunicationManager communicationManager)
        {
            this.communicationManager = communicationManager;
            Data = new ImRecordsDataViewModel();
            ticket = new CommunicationTicket();
            // Completions for other tickets also reach the handler and are filtered out there.
            communicationManager.CommunicationFinished += CommunicationManager_CommunicationFinished;
        }

        public ICommand SetCommand
        {
            get
            {
                return setCommand ?? (setCommand = new RelayCommand(
                           p =>
                               {
                                   Set();
                               }));
            }
        }

        public ICommand SetIm1RecordCommand
        {
            get
            {
                // Passes resetCount true, so a single-record send restarts the count at one and
                // the module read follows its only completion.
                return setIm1RecordCommand ?? (setIm1RecordCommand = new RelayCommand(
                           p =>
                               {
                                   SetIm1Record(true);
                               }));
            }
        }

        public ICommand SetIm2RecordCommand
        {
            get
            {
                return setIm2RecordCommand ?? (setIm2RecordCommand = new RelayCommand(
                           p =>
                               {
                                   SetIm2Record(true);
                               }));
            }
        }

        public ICommand SetIm3RecordCommand
        {
            get
            {
                return setIm3RecordCommand ?? (setIm3RecordCommand = new RelayCommand(
                           p =>
                               {
                                   SetIm3Record(true);
                               }));
            }
        }


        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(
                           p =>
                               {
                                   OnCloseWindow();
                               }));
            }
        }

        

        public ImRecordsDataViewModel Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        public void Set()
        {
            if (Data.Device != null)
            {
                // Reset before the three sends so the count climbs 1, 2, 3. The completions then
                // bring it down 2, 1, 0, and the module read waits for the third one.
                imCount = 0;
                SetIm1Record();
                SetIm2Record();
                SetIm3Record();
            }

            // Runs even without a device, so the window closes whether or not anything was sent.
            OnCloseWindow();
        }

        public void SetIm1Record(bool resetCount = false)
        {
            if (Data.Device == null)
            {
                return;
            }

            if (resetCount)
            {
                imCount = 0;
            }

            imCount++;
            oldDevice = (IDevice)Data.Device;
            Im1Record im1Record = new Im1Record();
            // Function is capped at 32 characters and Location at 22 before they go into the
            // record; a 40-character function text, for example, keeps its first 32.
            if (Data.Function.Data.Length > 32)
            {
                Data.Function.Data = Data.Function.Data.Substring(0, 32);
            }
            if (Data.Location.Data.Length > 22)
            {
                Data.Location.Data = Data.Location.Data.Substring(0, 22);
            }
            im1Record.ImTagFunction = Data.Function.Data;
            // Writing the record's values back makes the dialog show exactly what the record holds
            // after its setters ran.
            Data.Function.Data = im1Record.ImTagFunction;
            im1Record.ImTagLocation = Data.Location.Data;
            Data.Location.Data = im1Record.ImTagLocation;

            byte[] data = im1Record.GetBytes();

            ResponseTypes responseType = ResponseTypes.Im1;
            // Slot and subslot come from the device's ImRecordConfiguration when it is present,
            // otherwise from the fallbacks in GetSlotIndex and GetSubslotIndex.
            ushort slot = GetSlotIndex(oldDevice);
            ushort subslot = GetSubslotIndex(oldDevice);
            // !resetCount is passed through, so this argument is true when called from Set and
            // false for a single send; SetIm3Record always passes false here.
            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, !resetCount, 2000, true);           
        }


        public void SetIm2Record(bool resetCount = false)
        {
            if (Data.Device == null)
            {
                return;
            }

            if (resetCount)
            {
                imCount = 0;
            }

            imCount++;
            oldDevice = Data.Device;
            Im2Record im2Record = new Im2Record();
            // Date is capped at 16 characters; unlike IM1 and IM3, the field is not overwritten
            // with the record's value afterwards.
            if (Data.Date.Data.Length > 16)
            {
                Data.Date.Data = Data.Date.Data.Substring(0, 16);
            }
            im2Record.ImDate = Data.Date.Data;

            byte[] data = im2Record.GetBytes();

            ResponseTypes responseType = ResponseTypes.Im2;
            ushort slot = GetSlotIndex(oldDevice);
            ushort subslot = GetSubslotIndex(oldDevice);
            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, !resetCount, 2000, true);
        }

        public void SetIm3Record(bool resetCount = false)
        {
            if (Data.Device == null)
            {
                return;
            }

            if (resetCount)
            {
                imCount = 0;
            }

            imCount++;
            oldDevice = (IDevice)Data.Device;
            Im3Record im3Record = new Im3Record();
            // Description is capped at 54 characters and then replaced with the record's own
            // value.
            if (Data.Description.Data.Length > 54)
            {
                Data.Description.Data = Data.Description.Data.Substring(0, 54);
            }
            im3Record.ImDescriptor = Data.Description.Data;
            Data.Description.Data = im3Record.ImDescriptor;
            byte[] data = im3Record.GetBytes();

            ResponseTypes responseType = ResponseTypes.Im3;
            ushort slot = GetSlotIndex(oldDevice);
            ushort subslot = GetSubslotIndex(oldDevice);
            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, false, 2000, true);
        }


        private ushort GetSlotIndex(IDevice device)
        {
            // Fallback: device ID 0x0312 uses slot 1 and every other ID uses slot 0; a non-null
            // ImRecordConfiguration overrides both.
            ushort slot = device.DeviceID == 0x0312 ? (ushort)1 : (ushort)0;

            if (device.ImRecordConfiguration != null)
            {
                slot = device.ImRecordConfiguration.Slot;
            }

            return slot;
        }

        private ushort GetSubslotIndex(IDevice device)
        {
            // Starts from the subslot field (1) unless ImRecordConfiguration supplies a value.
            ushort result = subslot;
            if (device.ImRecordConfiguration != null)
            {
                result = device.ImRecordConfiguration.Subslot;
            }

            return result;
        }

        private void CommunicationManager_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            // Completions for any other ticket, including the fresh one used for the module read,
            // are ignored.
            if (e.Ticket == ticket)
            {
                imCount--;
                // <= also fires when late completions have pushed the count below zero.
                if (imCount <= 0)
                {
                    if (oldDevice != null)
                    {
                        // Takes the first write-response header when RpcDatagram() and its
                        // PnioWrite are both present; otherwise response is null and no read
                        // follows.
                        PnioWriteResHeader response = e.Response.ResponsePacket.RpcDatagram()?.PnioWrite?.PnioWriteRes.FirstOrDefault();
                        if (response != null)
                        {
                            // The slot number echoed in the response selects the module whose
                            // ModuleIndex equals it; if none matches, nothing is read.
                            IModule module = oldDevice.Modules.FirstOrDefault(p => p.ModuleIndex == response.SlotNumber);
                            if (module != null)
                            {
                                // A fresh ticket keeps this read's completion from being counted
                                // against the write ticket.
                                communicationManager.GetModuleImRecords(new CommunicationTicket(), oldDevice, module);
                            }
                        }
                    }
                }
            }
        }

        private void OnCloseWindow()
        {
            if (CloseWindow != null)
            {
                CloseWindow(this, new EventArgs());
            }
        }
    }
}
