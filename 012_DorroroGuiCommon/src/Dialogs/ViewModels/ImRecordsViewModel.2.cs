/*
 * Writes three records (Im1Record with function and location, Im2Record with date, Im3Record with
 * description) from the dialog's Data to Data.Device. Once every write sent with the shared ticket
 * has reported completion, it asks the communication manager to read the module's records back.
 * Each SetImN method truncates its text, serializes a record, resolves slot and subslot,
 * increments imCount and calls SetGenericRecord. CommunicationManager_CommunicationFinished
 * decrements imCount for matching events and requests the readback when the count reaches zero.
 * Set runs all three writes in order and then raises CloseWindow, which the Cancel command raises
 * on its own.
 */
using Dorroro.Common.CommunicationManager;
using Dorroro.Common.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.WpfControls.ViewModels;
using PcapDotNet.Packets.PnioCm;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.ViewModels;
using System;
using System.Linq;
using System.Windows.Input;

namespace Dorroro.Gui.Common.Dialogs.ViewModels
{
    public class ImRecordsViewModel : ViewModelBase
    {
        /// <summary>
        /// Each command is created on first get and cached in its field, so later gets return the
        /// same instance.
        /// </summary>
        ICommand setCommand;
        ICommand cancelCommand;
        ICommand setIm1RecordCommand;
        ICommand setIm2RecordCommand;
        ICommand setIm3RecordCommand;
        private ICommunicationManager communicationManager;

        /// <summary>
        /// api is passed unchanged as 0 to every SetGenericRecord call; subslot is only the
        /// fallback GetSubslotIndex uses when the device has no ImRecordConfiguration.
        /// </summary>
        private readonly int api = 0;
        private readonly ushort subslot = 1;
        /// <summary>
        /// Number of writes sent with ticket whose completion has not been seen yet; Set resets it
        /// to 0 before queuing its writes, but the single-record methods do not reset it.
        /// </summary>
        private int imCount = 0;
        /// <summary>
        /// Device the last write went to; the completion handler reads records back from this
        /// device, not from whatever Data.Device holds at that moment.
        /// </summary>
        private IDevice oldDevice;
        private bool keepConnection = false;

        private ImRecordsDataViewModel data;
        /// <summary>
        /// One ticket shared by all writes from this instance, so the completion handler can pick
        /// out its own writes among everything the communication manager reports.
        /// </summary>
        private CommunicationTicket ticket;

        public event EventHandler<EventArgs> CloseWindow;

        public ImRecordsViewModel(ICommunicationManager communicationManager)
        {
            this.communicationManager = communicationManager;
            Data = new ImRecordsDataViewModel();
            ticket = new CommunicationTicket();
            // This subscription is what drives the imCount bookkeeping and the readback after
            // writes finish.
            communicationManager.CommunicationFinished += CommunicationManager_CommunicationFinished;
        }

        /// <summary>
        /// Gets the Set command.
        /// </summary>
        public ICommand SetCommand
        {
            get
            {
                return setCommand ?? (setCommand = new RelayCommand(p =>
                {
                    Set();
                }));
            }
        }

        /// <summary>
        /// Gets the SetIm1Record command.
        /// </summary>
        /// <value>The set Im1Record command.</value>
        public ICommand SetIm1RecordCommand
        {
            get
            {
                return setIm1RecordCommand ?? (setIm1RecordCommand = new RelayCommand(p =>
                {
                    SetIm1Record();
                }));
            }
        }

        /// <summary>
        /// Gets the SetIm2Record command.
        /// </summary>
        /// <value>The set Im2Record command.</value>
        public ICommand SetIm2RecordCommand
        {
            get
            {
                return setIm2RecordCommand ?? (setIm2RecordCommand = new RelayCommand(p =>
                {
                    SetIm2Record();
                }));
            }
        }

        /// <summary>
        /// Gets the SetIm3Record command.
        /// </summary>
        /// <value>The set Im3Record command.</value>
        public ICommand SetIm3RecordCommand
        {
            get
            {
                return setIm3RecordCommand ?? (setIm3RecordCommand = new RelayCommand(p =>
                {
                    SetIm3Record();
                }));
            }
        }

        /// <summary>
        /// Gets the Cancel Command.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(p =>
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

        /// <summary>
        /// Sets this instance.
        /// </summary>
        public void Set()
        {
            // With no device nothing is written and the dialog only closes.
            if(Data.Device != null)
            {
                // Resetting first leaves imCount at 3 after the three writes are queued, so their
                // completions count down 3, 2, 1, 0 and the readback is requested at the last one.
                imCount = 0;

                keepConnection = true;
                SetIm1Record();
                SetIm2Record();
                SetIm3Record();
                keepConnection = false;
            }
            // The dialog closes right after the writes are queued, without waiting for them to
            // complete.
            OnCloseWindow();
        }

        public void SetIm1Record()
        {
            if(Data.Device == null)
            {
                return;
            }

            // The write is counted before it is sent, so its completion event finds a positive
            // count to decrement.
            imCount++;
            oldDevice = Data.Device;

            Im1Record im1Record = new Im1Record();

            // Function text longer than 32 characters is cut to its first 32 and stored back into
            // Data, so the view model holds exactly what is sent; location is cut the same way at
            // 22.
            if(Data.Function.Data.Length > 32)
            {
                Data.Function.Data = Data.Function.Data.Substring(0, 32);
            }

            if(Data.Location.Data.Length > 22)
            {
                Data.Location.Data = Data.Location.Data.Substring(0, 22);
            }

            im1Record.ImTagFunction = Data.Function.Data;
            im1Record.ImTagLocation = Data.Location.Data;

            var data = im1Record.GetBytes();

            var responseType = ResponseTypes.Im1Record;

            // Slot and subslot come from the device's ImRecordConfiguration when present,
            // otherwise from the defaults in GetSlotIndex and GetSubslotIndex.
            var slot = GetSlotIndex(oldDevice);
            var subslot = GetSubslotIndex(oldDevice);

            // Sent with the shared ticket so CommunicationManager_CommunicationFinished counts its
            // completion.
            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, false, 2000, true);
        }

        public void SetIm2Record()
        {
            if(Data.Device == null)
            {
                return;
            }

            imCount++;
            oldDevice = Data.Device;

            Im2Record im2Record = new Im2Record();

            // Date text is limited to 16 characters and truncated in Data the same way as in
            // SetIm1Record.
            if(Data.Date.Data.Length > 16)
            {
                Data.Date.Data = Data.Date.Data.Substring(0, 16);
            }

            im2Record.ImDate = Data.Date.Data;

            var data = im2Record.GetBytes();

            var responseType = ResponseTypes.Im2Record;

            var slot = GetSlotIndex(oldDevice);
            var subslot = GetSubslotIndex(oldDevice);

            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, false, 2000, true);
        }

        public void SetIm3Record()
        {
            if(Data.Device == null)
            {
                return;
            }

            imCount++;
            oldDevice = Data.Device;

            Im3Record im3Record = new Im3Record();

            // Description text is limited to 54 characters.
            if(Data.Description.Data.Length > 54)
            {
                Data.Description.Data = Data.Description.Data.Substring(0, 54);
            }

            im3Record.ImDescriptor = Data.Description.Data;

            var data = im3Record.GetBytes();

            var responseType = ResponseTypes.Im3Record;

            var slot = GetSlotIndex(oldDevice);
            var subslot = GetSubslotIndex(oldDevice);

            communicationManager.SetGenericRecord(ticket, oldDevice, api, slot, subslot, (int)responseType, data, string.Empty, false, 2000, true);
        }

        /// <summary>
        /// Default slot is 1 for DeviceID 786 and 0 for any other device; a non-null
        /// ImRecordConfiguration overrides it, e.g. DeviceID 786 with a configured Slot of 3 gives
        /// 3.
        /// </summary>
        private ushort GetSlotIndex(IDevice device)
        {
            ushort slot = (ushort)(device.DeviceID == 786
                                       ? 1
                                       : 0);

            if(device.ImRecordConfiguration != null)
            {
                slot = device.ImRecordConfiguration.Slot;
            }

            return slot;
        }

        /// <summary>
        /// Starts from the subslot field (1) and takes ImRecordConfiguration.Subslot when a
        /// configuration exists.
        /// </summary>
        private ushort GetSubslotIndex(IDevice device)
        {
            var subslot = this.subslot;

            if(device.ImRecordConfiguration != null)
            {
                subslot = device.ImRecordConfiguration.Subslot;
            }

            return subslot;
        }

        /// <summary>
        /// Handles the CommunicationFinished event of the CommunicationManager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Dorroro.Common.Events.CommunicationFinishedEventArgs"/> instance containing the event data.</param>
        private void CommunicationManager_CommunicationFinished(object sender, CommunicationFinishedEventArgs e)
        {
            // Completions carrying other tickets belong to other callers and are ignored.
            if(e.Ticket == ticket)
            {
                imCount--;

                // The test is <= rather than ==, so a count that has dropped below zero also
                // requests the readback.
                if(imCount <= 0)
                {
                    // Read imRecord values from device
                    if(oldDevice != null)
                    {
                        // The module is picked by the DeviceID rule alone (1 for 786, otherwise
                        // 0), without the ImRecordConfiguration override used when writing.
                        var slotIndex = (ushort)(oldDevice.DeviceID == 786
                                                     ? 1
                                                     : 0);

                        // No readback is requested when the device has no module with that index.
                        var module = oldDevice.Modules.FirstOrDefault(p => p.ModuleIndex == slotIndex);
                        if(module != null)
                        {
                            // A separate CommunicationTicket instance is passed here rather than
                            // the shared ticket.
                            communicationManager.GetModuleImRecords(new CommunicationTicket(), oldDevice, module);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when the window should be closed
        /// </summary>
        private void OnCloseWindow()
        {
            if(CloseWindow != null)
            {
                CloseWindow(this, new EventArgs());
            }
        }
    }
}
