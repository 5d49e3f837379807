/*
 * Holds the bindable data of one IO channel of a module: its index text, description, symbol,
 * address, comment, check state and display flags. Each setter stores its value and raises a
 * change notification, even when the value is unchanged. Setting DataIndex drives a chain: it
 * derives DataIndexDescription from the index and the owning module, then rebuilds ChannelIndex
 * from ShortDescription plus that number, so Module, with its Device, must be assigned first.
 * Reset clears only the per-check entries and leaves the index and description data in place.
 */
using System;
using Dorroro.Gui.Common.ViewModels;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop
{
    /// <summary>
    ///  Channel View Model base class
    /// </summary>
    public class ChannelViewModelBase : ViewModelBase, IChannelViewModel, IModuleChannel
    {
        private IoCheckerModule module;
        private string channelIndex;
        private ProtocolChannelState state;
        private string comment;
        private string channelSymbol;
        private string address;
        private int dataIndex;
        private int absoluteChannelNumber;
        private bool isCollapsed;
        private string shortDescription;
        private int dataIndexDescription;

        public ChannelViewModelBase()
        {
            // Strings start empty rather than null, so ChannelDescription and bindings get text
            // from the start; DataIndexDescription starts at 0.
            ChannelIndex = String.Empty;
            Comment = string.Empty;
            ChannelSymbol = string.Empty;
            Address = string.Empty;
            ShortDescription = string.Empty;
        }
        
        public IoCheckerModule Module
        {
            get { return module; }
            set 
            { 
                module = value;
                OnPropertyChanged("Module");
            }
        }
        /// <summary>
        /// Gets the channel description
        /// </summary>
        public string ChannelDescription
        {
            // Concatenates the text with the number: ShortDescription "DI" and
            // DataIndexDescription 3 give "DI3". It has no setter, so changes to either part reach
            // the view only where DataIndex raises ChannelDescription.
            get { return ShortDescription + DataIndexDescription; }
        }

        public string ShortDescription
        {
            get { return shortDescription; }
            set
            {
                shortDescription = value;
                OnPropertyChanged("ShortDescription");
            }
        }

        public int DataIndexDescription
        {
            get { return dataIndexDescription; }
            set
            {
                dataIndexDescription = value;
                OnPropertyChanged("DataIndexDescription");
            }
        }

        public int AbsoluteChannelNumber
        {
            get { return absoluteChannelNumber; }
            set
            {
                absoluteChannelNumber = value;
                OnPropertyChanged("AbsoluteChannelNumber");
            }
        }

        public string ChannelIndex
        {
            get { return channelIndex; }
            set
            {
                channelIndex = value;
                OnPropertyChanged("ChannelIndex");
            }
        }

        public ProtocolChannelState State
        {
            get { return state; }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }

        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public int ModuleIndex
        {
            // Reads through the assigned Module, so it fails if Module is not set yet.
            get {return Module.Module.ModuleIndex; }
        }

        /// <summary>
        /// The channel's direction; each kind of channel keeps its own.
        /// </summary>
        public virtual bool IsOutput { get; set; }

        /// <summary>
        /// Set while the protocol shows the channel as not checkable.
        /// </summary>
        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        private bool isDisabled;

        /// <summary>
        /// Whether the protocol shows the channel index converted; no channel of this version does.
        /// </summary>
        public bool ConvertChannelIndex { get; set; }

        public IChannelViewModel ChannelDataContext
        {
            // Returns the instance itself, typed as IChannelViewModel.
            get { return this;}
        }

        public string ChannelSymbol
        {
            get { return channelSymbol; }
            set
            {
                channelSymbol = value;
                OnPropertyChanged("ChannelSymbol");
            }
        }

        public string Address
        {
            get { return address; }
            set
            {
                address = value;
                OnPropertyChanged("Address");
            }
        }

        public int DataIndex
        {
            get { return dataIndex; }
            set
            {
                dataIndex = value;
                // The order matters: the new description number must be stored before ChannelIndex
                // is rebuilt from ChannelDescription, or ChannelIndex would keep the previous
                // number. Module and Module.Device are dereferenced here, so both must be set
                // before DataIndex is.
                DataIndexDescription = ChannelIndexConverter.ConvertIndex(DataIndex, Module.Device.DeviceID, Module.Category);
                ChannelIndex = ChannelDescription;
                // Raised by hand because ChannelDescription is computed and has no setter of its
                // own to announce the change.
                OnPropertyChanged("ChannelDescription");
                OnPropertyChanged("DataIndex");
            }
        }

        public bool IsCollapsed
        {
            get { return isCollapsed; }
            set
            {
                isCollapsed = value;
                OnPropertyChanged("IsCollapsed");
            }
        }

        public void Reset()
        {
            // Clears the symbol, address and comment and sets the state back to Open; DataIndex,
            // ChannelIndex, the descriptions, IsDisabled and IsCollapsed keep their values.
            ChannelSymbol = string.Empty;
            Address = string.Empty;
            State = ProtocolChannelState.Open;
            Comment = string.Empty;
        }
    }
}
