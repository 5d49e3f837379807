/*
 * Models one channel row of an IO check protocol, holding its own symbol, address, index, state
 * and comment. It can be bound to a channel view model taken from the module's view model, the
 * ChannelDataContext. While that context is set, the getters for index, symbol, address, state,
 * comment and ConvertChannelIndex read through to it. ResolveDataContext finds that context by
 * AbsoluteChannelNumber and pushes values into it, and ModuleDataContext_PropertyChanged copies
 * the context's edits back into the fields. Constructors that take a module watch it weakly and
 * rebuild ModuleName when its identity changes, and Reset clears both the context and the fields.
 */
using ModulesInterop;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.Domain.Utils;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Common.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ProtocolChannelViewModel : ViewModelBase, IChannelViewModel, IModuleChannel, INotifyPropertyChanged
    {
        private bool canBeIndicated;
        private bool isCurrentlyIndicated;
        private string channelIndex;
        private string moduleName;
        private string channelSymbol;
        private string comment;
        private ProtocolChannelState state;
        private IoCheckerModule module;
        private int channelNumber;
        private int absoluteChannelNumber;
        private string moduleIdentNumber;
        private DataItem dataItem;
        /// <summary>
        /// When non-null, several getters return this object's values instead of the backing
        /// fields, so setting those properties only changes what is read once the context is null
        /// again.
        /// </summary>
        private IChannelViewModel channelDataContext;
        /// <summary>
        /// True until ResolveDataContext first pushes this row's own values into a new context;
        /// after that, each later context is filled from the context it replaces.
        /// </summary>
        private bool isReset;
        private string address;
        private bool isCollapsed;
        private bool isCreatedFromChannel;
        private bool isDisabled;
        private bool convertChannelIndex;
        private bool isOutput;

        /// <summary>
        /// ChannelIndex "-1" and AbsoluteChannelNumber -1 mark a row with no channel yet; isReset
        /// starts true so the first bound context receives this row's values.
        /// </summary>
        public ProtocolChannelViewModel()
        {
            ModuleName = string.Empty;
            ChannelSymbol = string.Empty;
            Address = string.Empty;
            Comment = string.Empty;
            State = ProtocolChannelState.None;
            ModuleIdentNumber = string.Empty;
            ChannelIndex = "-1";
            AbsoluteChannelNumber = -1;
            isReset = true;
        }

        /// <summary>
        /// ResolveDataContext runs before IsCollapsed is assigned, so the collapsed flag does not
        /// stop this first lookup.
        /// </summary>
        public ProtocolChannelViewModel(IoCheckerModule module, bool isCollapsed) : this(module)
        {
            ResolveDataContext(false);
            IsCollapsed = isCollapsed;
        }

        /// <summary>
        /// IsCreatedFromChannel makes every later ResolveDataContext return at once, so the given
        /// channel stays the context; subscribing keeps the backing fields in step with it.
        /// </summary>
        public ProtocolChannelViewModel(IoCheckerModule module, IChannelViewModel channel, bool isCollapsed, int absoluteChannelNumber) : this(module)
        {
            IsCreatedFromChannel = true;
            ChannelDataContext = channel;
            AbsoluteChannelNumber = absoluteChannelNumber;
            IsCollapsed = isCollapsed;
            Subscribe(channel);
        }

        /// <summary>
        /// Module.Module must be non-null and implement INotifyPropertyChanged, or the cast and
        /// member access throw; the weak handler lets this row be collected while the module lives
        /// on.
        /// </summary>
        public ProtocolChannelViewModel(IoCheckerModule module) : this()
        {
            State = ProtocolChannelState.None;
            Module = module;
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                (INotifyPropertyChanged)Module.Module,
                nameof(INotifyPropertyChanged.PropertyChanged),
                Module_PropertyChanged);
            ModuleIdentNumber = Module.Module.ModuleIdentNumber;
            UpdateModuleName();
        }

        /// <summary>
        /// The bit offset is first mapped to a channel number, which together with the byte offset
        /// and device ID gives the displayed digital channel name.
        /// </summary>
        public ProtocolChannelViewModel(IoCheckerModule module, int byteOffset, int bitOffset, int absoluteChannelNumber) : this(module)
        {
            ChannelNumber = ResolveChannelNumber(bitOffset);
            ChannelIndex = ChannelConverter.ResolveDigitalChannelName(module.Device.DeviceID, byteOffset, ChannelNumber);
            AbsoluteChannelNumber = absoluteChannelNumber;
            ResolveDataContext(false);
        }

        /// <summary>
        /// Here the displayed index is just the mapped channel number as text, e.g. 5 gives "5".
        /// </summary>
        public ProtocolChannelViewModel(IoCheckerModule module, int channelIndex, int absoluteChannelNumber) : this(module)
        {
            ChannelNumber = ResolveChannelNumber(channelIndex);
            ChannelIndex = ChannelNumber.ToString();
            AbsoluteChannelNumber = absoluteChannelNumber;
            ResolveDataContext(false);
        }

        public bool IsCreatedFromChannel
        {
            get { return isCreatedFromChannel; }
            set
            {
                isCreatedFromChannel = value;
                OnPropertyChanged("IsCreatedFromChannel");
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

        public bool IsDisabled
        {
            get { return isDisabled; }
            set
            {
                isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        public bool IsOutput
        {
            get { return isOutput; }
            set
            {
                isOutput = value;
                OnPropertyChanged("IsOutput");
            }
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

        public DataItem DataItem
        {
            get { return dataItem; }
            set
            {
                dataItem = value;
                OnPropertyChanged("DataItem");
            }
        }

        public string ModuleIdentNumber
        {
            get { return moduleIdentNumber; }
            set
            {
                moduleIdentNumber = value;
                OnPropertyChanged("ModuleIdentNumber");
            }
        }

        public string ModuleName
        {
            get { return moduleName; }
            set
            {
                moduleName = value;
                OnPropertyChanged("ModuleName");
            }
        }

        /// <summary>
        /// Takes the first space-separated token of ModuleName, e.g. "3 - DI8" gives 3; an empty or
        /// non-numeric first token makes Convert.ToInt32 throw, which is what happens with the
        /// empty name the default constructor sets.
        /// </summary>
        public int ModuleIndex
        {
            get
            {
                int index = 0;
                string indexText = moduleName.Split(' ').First();
                if (indexText != null)
                {
                    index = Convert.ToInt32(indexText);
                }
                return index;
            }
        }

        public int ChannelNumber
        {
            get { return channelNumber; }
            set
            {
                channelNumber = value;
                OnPropertyChanged("ChannelNumber");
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
            get { return ChannelDataContext == null ? channelIndex : ChannelDataContext.ChannelIndex; }
            set
            {
                channelIndex = value;
                OnPropertyChanged("ChannelIndex");
            }
        }

        public string ChannelSymbol
        {
            get { return ChannelDataContext == null ? channelSymbol : ChannelDataContext.ChannelSymbol; }
            set
            {
                channelSymbol = value;
                OnPropertyChanged("ChannelSymbol");
            }
        }

        public string Address
        {
            get { return ChannelDataContext == null ? address : ChannelDataContext.Address; }
            set
            {
                address = value;
                OnPropertyChanged("Address");
            }
        }

        public IChannelViewModel ChannelDataContext
        {
            get { return channelDataContext; }
            set
            {
                channelDataContext = value;
                OnPropertyChanged("ChannelDataContext");
            }
        }

        public ProtocolChannelState State
        {
            get { return ChannelDataContext == null ? state : ChannelDataContext.State; }
            set
            {
                state = value;
                OnPropertyChanged("State");
            }
        }

        public string Comment
        {
            get { return ChannelDataContext == null ? comment : ChannelDataContext.Comment; }
            set
            {
                comment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Alias for ChannelNumber; setting it also raises ChannelNumber's notification.
        /// </summary>
        public int DataIndex
        {
            get { return ChannelNumber; }
            set
            {
                ChannelNumber = value;
                OnPropertyChanged("DataIndex");
            }
        }

        /// <summary>
        /// Another alias for ChannelNumber, same storage as DataIndex.
        /// </summary>
        public int DataIndexDescription
        {
            get { return ChannelNumber; }
            set
            {
                ChannelNumber = value;
                OnPropertyChanged("DataIndex");
            }
        }

        public bool ConvertChannelIndex
        {
            get { return ChannelDataContext == null ? convertChannelIndex : ChannelDataContext.ConvertChannelIndex; }
            set
            {
                convertChannelIndex = value;
                OnPropertyChanged("ConvertChannelIndex");
            }
        }

        public bool CanBeIndicated
        {
            get { return canBeIndicated; }
            set
            {
                canBeIndicated = value;
                OnPropertyChanged("CanBeIndicated");
            }
        }

        public bool IsCurrentlyIndicated
        {
            get { return isCurrentlyIndicated; }
            set
            {
                isCurrentlyIndicated = value;
                OnPropertyChanged("IsCurrentlyIndicated");
            }
        }

        /// <summary>
        /// A negative index or a missing module returns the input unchanged, e.g. -1 stays -1;
        /// otherwise the device ID and whether the module is digital select the mapping.
        /// </summary>
        public int ResolveChannelNumber(int channelIndex)
        {
            int result = channelIndex;
            if (Module != null && channelIndex >= 0)
            {
                bool isDigital = Module.Category == IoCheckerModuleCategory.Digital;
                result = ChannelConverter.ResolveChannelNumber(Module.Device.DeviceID, isDigital, channelIndex);
            }
            return result;
        }

        /// <summary>
        /// Guards run in order: a collapsed or channel-created row is never rebound, a missing
        /// module or negative ChannelNumber detaches the context, and an unknown category or absent
        /// module view model leaves the current context as it is.
        /// </summary>
        public void ResolveDataContext(bool moduleNotFound)
        {
            if (IsCollapsed || IsCreatedFromChannel)
            {
                return;
            }

            if (moduleNotFound || ChannelNumber < 0)
            {
                ChannelDataContext = null;
                return;
            }

            if (Module == null || Module.Category == IoCheckerModuleCategory.Unknown)
            {
                return;
            }

            IModuleViewModel moduleViewModel = Module.ResolveModuleViewModel();
            if (moduleViewModel == null)
            {
                return;
            }

            // Captured before the new context is assigned so the old values can still be read.
            IChannelViewModel newContext = moduleViewModel.GetChannelDataRepresentation(AbsoluteChannelNumber);
            IChannelViewModel previousContext = ChannelDataContext;
            if (newContext != null)
            {
                Subscribe(newContext);
                // Rebinding after the first time carries the previous context's values over, so a
                // replaced module view model keeps the row's data.
                if (previousContext != null && !isReset)
                {
                    newContext.ChannelSymbol = previousContext.ChannelSymbol;
                    newContext.Address = previousContext.Address;
                    newContext.ChannelIndex = previousContext.ChannelIndex;
                    newContext.State = previousContext.State;
                    newContext.Comment = previousContext.Comment;
                    newContext.IsOutput = previousContext.IsOutput;
                }
                else
                {
                    // These getters still read the previous context if one is set, otherwise the
                    // backing fields filled by constructors or loading.
                    newContext.ChannelSymbol = ChannelSymbol;
                    newContext.Address = Address;
                    newContext.ChannelIndex = ChannelIndex;
                    newContext.State = State;
                    newContext.Comment = Comment;
                    newContext.IsOutput = IsOutput;
                    // From now on later rebinds copy from the previous context rather than from
                    // this row.
                    isReset = false;
                }
            }
            // Assigned even when the lookup returned null, which detaches the row.
            ChannelDataContext = newContext;
        }

        private void Subscribe(IChannelViewModel channel)
        {
            // Removing before adding keeps exactly one handler when the same channel is subscribed
            // again.
            var notifier = (INotifyPropertyChanged)channel;
            notifier.PropertyChanged -= ModuleDataContext_PropertyChanged;
            notifier.PropertyChanged += ModuleDataContext_PropertyChanged;
        }

        private void ModuleDataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change to any of the five mirrored properties copies all five, so the backing
            // fields hold the last context values and bindings on this row are notified; IsOutput
            // is not mirrored.
            if (ChannelDataContext != null
                && (e.PropertyName == "ChannelIndex"
                    || e.PropertyName == "Address"
                    || e.PropertyName == "ChannelSymbol"
                    || e.PropertyName == "State"
                    || e.PropertyName == "Comment"))
            {
                ChannelIndex = ChannelDataContext.ChannelIndex;
                Address = ChannelDataContext.Address;
                ChannelSymbol = ChannelDataContext.ChannelSymbol;
                State = ChannelDataContext.State;
                Comment = ChannelDataContext.Comment;
            }
        }

        /// <summary>
        /// The context is cleared first, then the own fields, because the setters here do not write
        /// through to the context.
        /// </summary>
        public void Reset()
        {
            if (ChannelDataContext != null)
            {
                ChannelDataContext.ChannelSymbol = string.Empty;
                ChannelDataContext.Address = string.Empty;
                ChannelDataContext.IsDisabled = false;
                ChannelDataContext.State = ProtocolChannelState.None;
                ChannelDataContext.Comment = string.Empty;
            }
            ChannelSymbol = string.Empty;
            Address = string.Empty;
            State = ProtocolChannelState.None;
            Comment = string.Empty;
            IsDisabled = false;
        }

        private void Module_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes that feed into the display name trigger a rebuild.
            if (e.PropertyName == "ModuleIndex" || e.PropertyName == "ModuleName" || e.PropertyName == "OrderNumber" || e.PropertyName == "SerialNumber")
            {
                UpdateModuleName();
            }
        }

        /// <summary>
        /// Builds "index - name", then appends order and serial number through resource formats:
        /// both present use the long format, one present uses the short format with that value.
        /// Embedded NUL characters are removed and whitespace trimmed first, so a field made only
        /// of NULs counts as empty.
        /// </summary>
        private void UpdateModuleName()
        {
            if (Module == null || Module.Module == null)
            {
                return;
            }

            ModuleName = Module.Module.ModuleIndex.ToString() + " - " + Module.Module.ModuleName;

            string orderNumber = string.IsNullOrEmpty(Module.Module.OrderNumber) ? string.Empty : Module.Module.OrderNumber.Replace("\0", string.Empty);
            string serialNumber = string.IsNullOrEmpty(Module.Module.SerialNumber) ? string.Empty : Module.Module.SerialNumber.Replace("\0", string.Empty);

            if (!string.IsNullOrEmpty(orderNumber))
            {
                if (!string.IsNullOrEmpty(serialNumber))
                {
                    ModuleName = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameLong, ModuleName, orderNumber.Trim(), serialNumber.Trim());
                    return;
                }
                ModuleName = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameShort, ModuleName, orderNumber.Trim());
                return;
            }

            if (!string.IsNullOrEmpty(serialNumber))
            {
                ModuleName = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolChannelViewModel_ModuleNameShort, ModuleName, serialNumber.Trim());
            }
        }
    }
}
