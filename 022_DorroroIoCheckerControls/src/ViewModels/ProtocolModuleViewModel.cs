/*
 * Keeps a grouped list of per-module channels for one device in step with that device's module
 * collection, and moves channel data between it and delimited UTF-8 files. Construction takes the
 * device and modules from the data manager, builds a group per module and hooks collection and
 * module change events, which are replayed on the creating thread's dispatcher to rebuild or
 * rebind channels. ExportAll writes a device row, a header row, then a module row followed by its
 * visible channel rows; ImportAll walks the same row order back, using the last module row to pick
 * the group that the following channel rows fill by position. LoadTags reads a topology file,
 * counts modules that do not match, asks before overwriting, then copies address, symbol and
 * comment onto matching channels. Text fields swap the file delimiter for a second separator on
 * export and swap it back on import.
 */
using FileHelpers;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Common.Base;
using Velteza.Common.Extensions;
using Velteza.Common.ViewModels;
using Velteza.Services.IO;
using Velteza.Services.Options;
using Velteza.UI.Common.Localization;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ProtocolModuleViewModel : ViewModelBase
    {
        /// <summary>
        /// FileHelpers engine for ProtocolEntryLine records; its delimiter follows the system
        /// culture's list separator when one is configured, and it is shared by export and import.
        /// </summary>
        readonly FileHelpers.DelimitedFileEngine engine;
        readonly IMessageBoxService messageBoxService;

        string deviceIdentification;
        readonly ObservableCollection<ModulesInterop.IoCheckerModule> modules;
        readonly IEventAggregator eventAggregator;
        ModulesInterop.IIoCheckerStateManager stateManager;
        readonly Dispatcher dispatcher;
        readonly string listSeparator;
        readonly string textSeparator;
        IDevice device;
        readonly ITopologyImportManager importManager;
        ProtocolChannelGroups channelGroups;
        /// <summary>
        /// Group chosen by the most recent module row during ImportAll; the channel rows that
        /// follow it are written into this group.
        /// </summary>
        ProtocolChannelGroup moduleGroup;
        ModulesInterop.IIoCheckDataManager dataManager;

        /// <summary>
        /// Order matters: the separators and ChannelGroups must exist before SetModules builds the
        /// groups, and the dispatcher captured here is the one later used to marshal change
        /// handlers.
        /// </summary>
        public ProtocolModuleViewModel(ModulesInterop.IIoCheckDataManager dataManager, IMessageBoxService messageBoxService, IEventAggregator eventAggregator, ModulesInterop.IIoCheckerStateManager stateManager, ITopologyImportManager importManager)
        {
            this.device = dataManager.Device;
            this.importManager = importManager;
            this.eventAggregator = eventAggregator;
            this.modules = dataManager.Modules;
            this.messageBoxService = messageBoxService;
            StateManager = stateManager;
            // Captures the dispatcher of the constructing thread, normally the UI thread, so
            // queued handlers run there.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            this.listSeparator = ";";
            this.textSeparator = ",";
            ChannelGroups = new ProtocolChannelGroups();
            this.dataManager = dataManager;

            SetDeviceIdentification(device);
            SetModules(modules);

            // The culture is read from a global property bag; if it is missing or not a
            // CultureInfo, the defaults ";" and "," stay in place.
            var language = GlobalPropertiesService.Instance.Properties["SystemCulture"] as CultureInfo;

            engine = new DelimitedFileEngine(typeof(ProtocolEntryLine), Encoding.UTF8);
            if (language != null)
            {
                this.engine.Options.Delimiter = language.TextInfo.ListSeparator;
                this.listSeparator = language.TextInfo.ListSeparator;
                // textSeparator is always the other of the two characters, for example list
                // separator ";" gives ",", and any other list separator such as "," gives ";".
                this.textSeparator = language.TextInfo.ListSeparator == ";" ? "," : ";";
            }
            // Malformed records are skipped by the engine instead of throwing, so a partly damaged
            // file still imports the lines it can parse.
            this.engine.ErrorManager.ErrorMode = ErrorMode.IgnoreAndContinue;
            // Lets other parts of the application ask for one module's channels to be rebuilt
            // through the event aggregator.
            this.eventAggregator.GetEvent<UpdateModuleProtocolEvent>().Subscribe(RefreshModuleProtocol);
        }

        public IDevice Device
        {
            get { return this.device; }
            set
            {
                this.device = value;
                OnPropertyChanged("Device");
            }
        }

        public ModulesInterop.IIoCheckerStateManager StateManager
        {
            get { return this.stateManager; }
            set
            {
                this.stateManager = value;
                OnPropertyChanged("StateManager");
            }
        }

        public ProtocolChannelGroups ChannelGroups
        {
            get { return this.channelGroups; }
            set
            {
                this.channelGroups = value;
                OnPropertyChanged("ChannelGroups");
            }
        }

        public string DeviceIdentification
        {
            get
            {
                return this.deviceIdentification;
            }
            set
            {
                this.deviceIdentification = value;
                OnPropertyChanged("DeviceIdentification");
            }
        }

        /// <summary>
        /// Any failure while writing removes the file so no partial export is left behind, and the
        /// error is shown instead of being rethrown.
        /// </summary>
        public void ExportAll(string fileName)
        {
            try
            {
                engine.WriteFile(fileName, FormatOutput());
            }
            catch (Exception ex)
            {
                FileService.DeleteIfExists(fileName);
                var caption = Resources.Msg_IoCheckerControls_ViewModels_ProtocolModule_SavingFailedTitle;
                var message = ex.Message;
                messageBoxService.ShowError(caption, message);
            }
        }

        /// <summary>
        /// Builds the rows in the order ImportAll expects: device identification first, then a
        /// localized header, then each module row followed by its channel rows.
        /// </summary>
        private IEnumerable<ProtocolEntryLine> FormatOutput()
        {
            var records = new List<ProtocolEntryLine>();
            var entryLine = new ProtocolEntryLineWrapper();
            // Recomputes the identification from the current Device so an identification typed in
            // or imported earlier is not what gets exported.
            SetDeviceIdentification(Device);
            entryLine.Channel = DeviceIdentification.Replace(listSeparator, textSeparator);
            records.Add(entryLine.ProtocolEntryLine);

            // Header row carries the localized column titles so the file reads like the protocol
            // view.
            entryLine = new ProtocolEntryLineWrapper();
            entryLine.Channel = Resources.Msg_IoCheckerControls_Views_ProtocolControl_Channel;
            entryLine.Name = Resources.Msg_IoCheckerControls_Views_ProtocolControl_SymbolicName;
            entryLine.Address = Resources.Msg_IoCheckerControls_Views_ProtocolControl_Address;
            entryLine.StatusWiring = Resources.Msg_IoCheckerControls_Views_ProtocolControl_StatusWiring;
            entryLine.Comment = Resources.Msg_IoCheckerControls_Views_ProtocolControl_Comment;
            entryLine.ModuleIdentNumber = Resources.Msg_IoCheckerControls_Views_ProtocolControl_IdentNumber;
            records.Add(entryLine.ProtocolEntryLine);

            foreach (var module in ChannelGroups.Groups)
            {
                entryLine = new ProtocolEntryLineWrapper();
                entryLine.Channel = module.Module.ModuleName.Replace(listSeparator, textSeparator);
                // The module row stores the module name in the Channel column and its ident number
                // as hex; ImportAll later reads the first word of this name as the module index.
                entryLine.ModuleIdentNumber = module.Module.ModuleIdentNumber.ConvertToHex8(true);
                records.Add(entryLine.ProtocolEntryLine);
                // Channels are written in absolute channel number order, which is the positional
                // order ImportAll relies on when it counts channel rows.
                foreach (var ch in module.Channels.OrderBy(p => p.AbsoluteChannelNumber).ToList())
                {
                    entryLine = new ProtocolEntryLineWrapper();
                    // Collapsed channels produce no row at all, so they also do not advance the
                    // position counter on import.
                    if (!ch.IsCollapsed)
                    {
                        entryLine.Channel = string.Format(Resources.Msg_IoCheckerControls_Views_ProtocolControl_ChannelIndex, ch.ChannelIndex);
                        entryLine.Name = ch.ChannelSymbol.Replace(listSeparator, textSeparator);
                        entryLine.Address = ch.Address.Replace(listSeparator, textSeparator);
                        // The state is written as its description, with ", " joining combined
                        // flags; GetStatus maps this text back.
                        entryLine.StatusWiring = ch.State.GetDescription(", ");
                        entryLine.Comment = ch.Comment.Replace(listSeparator, textSeparator);
                        records.Add(entryLine.ProtocolEntryLine);
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// A missing file is not an error: nothing is read, but Refresh still runs.
        /// </summary>
        public void ImportAll(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    var records = engine.ReadFile(fileName) as ProtocolEntryLine[];
                    ModulesInterop.IoCheckerModule nextModule = null;
                    // The first record, whatever its content, is always taken as the device
                    // identification.
                    bool isDeviceIdentification = true;
                    string moduleIdentNumber = string.Empty;
                    // Position of the next channel within the current module; reset at each module
                    // row and advanced by every channel row, even when no channel exists at that
                    // position.
                    int absoluteChannelIndex = 0;
                    ModulesInterop.IChannelViewModel loadedChannel = new ProtocolChannelViewModel();

                    foreach (var entryLine in records)
                    {
                        var loadedEntry = new ProtocolEntryLineWrapper(entryLine);
                        if (isDeviceIdentification)
                        {
                            DeviceIdentification = loadedEntry.Channel.Replace(textSeparator, listSeparator);
                            isDeviceIdentification = false;
                        }
                        else
                        {
                            // Tells channel rows from module rows: a Channel cell containing a
                            // digit and shorter than 13 characters counts as a channel row, any
                            // other cell falls through to the module test.
                            if (loadedEntry.Channel.Any(char.IsDigit) && loadedEntry.Channel.Length < 13)
                            {
                                // The last space-separated word of the cell is taken as the
                                // channel index, e.g. a cell ending in " 2.5" yields "2.5".
                                var split = loadedEntry.Channel.Split(' ');

                                // Looks the channel up by position in the group of the last module
                                // row rather than by its printed index.
                                loadedChannel = moduleGroup.GetChannel(absoluteChannelIndex);
                                if (loadedChannel != null)
                                {
                                    loadedChannel.ChannelDataContext.ChannelIndex = split.Last();
                                    if (loadedChannel is ProtocolChannelViewModel)
                                    {
                                        ProtocolChannelViewModel channelControl = (loadedChannel as ProtocolChannelViewModel);
                                        // Channel number is the text after the last dot of the
                                        // channel index; with index "2.5" that is 5, which
                                        // ResolveChannelNumber then adjusts.
                                        channelControl.ChannelNumber = Convert.ToInt32(loadedChannel.ChannelIndex.Split('.').Last());
                                        channelControl.ChannelNumber = channelControl.ResolveChannelNumber(channelControl.ChannelNumber);
                                        // Records the ident number from the module row so Refresh
                                        // can later rebind this channel to a module with the same
                                        // ident number and index.
                                        channelControl.ModuleIdentNumber = moduleIdentNumber;
                                        channelControl.ChannelDataContext.AbsoluteChannelNumber = absoluteChannelIndex;
                                        channelControl.ChannelDataContext.ChannelSymbol = loadedEntry.Name.Replace(textSeparator, listSeparator);
                                        channelControl.ChannelDataContext.Address = loadedEntry.Address.Replace(textSeparator, listSeparator);
                                        channelControl.ChannelDataContext.Comment = loadedEntry.Comment.Replace(textSeparator, listSeparator);
                                        channelControl.ChannelDataContext.State = GetStatus(loadedEntry.StatusWiring);
                                    }
                                    else
                                    {
                                        // Other channel types are written directly, without the
                                        // module ident bookkeeping.
                                        loadedChannel.AbsoluteChannelNumber = absoluteChannelIndex;
                                        loadedChannel.ChannelSymbol = loadedEntry.Name.Replace(textSeparator, listSeparator);
                                        loadedChannel.Address = loadedEntry.Address.Replace(textSeparator, listSeparator);
                                        loadedChannel.Comment = loadedEntry.Comment.Replace(textSeparator, listSeparator);
                                        loadedChannel.State = GetStatus(loadedEntry.StatusWiring);
                                    }
                                }
                                absoluteChannelIndex++;
                            }
                            else
                            {
                                // A row that is not a channel row counts as a module row only if
                                // its first word contains a digit; rows such as a header without
                                // digits are skipped.
                                var loadedModule = loadedEntry.Channel.Split(' ').FirstOrDefault();
                                if (loadedModule != null && loadedModule.Any(char.IsDigit))
                                {
                                    absoluteChannelIndex = 0;
                                    int moduleIndex = Convert.ToInt32(loadedModule);
                                    // Separators are removed from the ident number so a value
                                    // split or swapped by the delimiter handling still compares
                                    // equal.
                                    moduleIdentNumber = loadedEntry.ModuleIdentNumber.Replace(listSeparator, string.Empty).Replace(textSeparator, string.Empty);
                                    // A module matches on index and either the same ident number
                                    // or an empty one, so modules without an ident number accept
                                    // any file value.
                                    nextModule = modules.FirstOrDefault(p => p.Module.ModuleIndex == moduleIndex && (string.IsNullOrEmpty(p.Module.ModuleIdentNumber) || p.Module.ModuleIdentNumber == moduleIdentNumber));
                                    moduleGroup = ChannelGroups.GetGroup(nextModule);
                                    var absoluteChannel = moduleGroup.GetChannel(absoluteChannelIndex);
                                    // Only the first channel of the group is given the module
                                    // here; the rest are bound by Refresh below.
                                    if (absoluteChannel != null && absoluteChannel is ProtocolChannelViewModel)
                                    {
                                        absoluteChannel.Module = nextModule;
                                        absoluteChannel.ChannelDataContext.Module = nextModule;
                                    }
                                }
                            }
                        }
                    }
                }
                // Rebinds every ProtocolChannelViewModel to the module with its ident number and
                // index and refreshes the channel view.
                Refresh(modules);
            }
            catch (Exception ex)
            {
                // Load failures are reported with the exception text formatted into the message,
                // and not rethrown.
                var caption = Resources.Msg_IoCheckerControls_ViewModels_ProtocolModule_LoadingFailedTitle;
                var message = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolModule_LoadingFailedMsg, ex.Message);
                messageBoxService.ShowError(caption, message);
            }
        }

        /// <summary>
        /// Runs AssignChannelTags twice: a dry run that only collects differences and checks for
        /// existing tags, then, after the user has confirmed, the run that writes.
        /// </summary>
        public void LoadTags(string fileName)
        {
            if (File.Exists(fileName))
            {
                var readResult = importManager.GetCAxTopology(fileName, false);
                if (readResult.IsSuccess)
                {
                    // The loaded station name is lowercased before it is compared with the current
                    // device's station name.
                    IDevice loadedDevice = readResult.Value.DeviceCollection.FirstOrDefault(p => p.NameOfStation.ToLowerInvariant() == Device.NameOfStation);
                    if (loadedDevice == null)
                    {
                        messageBoxService.ShowWarning(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_DeviceNotFoundTitle, string.Format(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_DeviceNotFoundMessage, Device.ReadableNameOfStation));
                    }
                    else
                    {
                        var notMatchingModules = new Dictionary<IModule, ProtocolModuleChannelDifferences>();
                        bool areChannelTagsNotEmpty = AssignChannelTags(loadedDevice, notMatchingModules, false);
                        // Counts scanned modules beyond the loaded module count plus recorded
                        // differences; e.g. 5 scanned, 3 loaded and 1 difference gives 2 + 1 = 3,
                        // which selects the plural message.
                        var totalNotMatchingCount = (modules.Count > loadedDevice.Modules.Count ? modules.Count - loadedDevice.Modules.Count : 0) + notMatchingModules.Count;

                        var singleModuleMessage = Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_OneModuleNotMatchingMessage;
                        var multipleModuleMessage = string.Format(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_ModulesNotMatchingMessage, totalNotMatchingCount);
                        string finalMessage = totalNotMatchingCount > 1 ? multipleModuleMessage : singleModuleMessage;
                        // Declining the mismatch question stops before anything is written.
                        if (totalNotMatchingCount > 0 && messageBoxService.ShowQuestion(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_ModuleNotMatchingTitle, finalMessage) == MessageBoxResult.No)
                        {
                            return;
                        }

                        // Asked only when the dry run found a channel that already has an address,
                        // symbol or comment.
                        if (areChannelTagsNotEmpty && messageBoxService.ShowWarningQuestion(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_OverrideTitle, Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_OverrideMessage, false).Result == MessageBoxResult.No)
                        {
                            return;
                        }

                        //writing to the channel view
                        AssignChannelTags(loadedDevice, notMatchingModules);
                    }
                }
                else
                {
                    messageBoxService.ShowWarning(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_DeviceNotFoundTitle, string.Format(Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_DeviceNotFoundMessage, Device.ReadableNameOfStation));
                }
            }
        }

        /// <summary>
        /// With assignTags false nothing is changed and the return value reports whether any
        /// matched channel already has tag data; with true, tags are copied and the return value
        /// stays false.
        /// </summary>
        private bool AssignChannelTags(IDevice loadedDevice, Dictionary<IModule, ProtocolModuleChannelDifferences> notMatchingModules, bool assignTags = true)
        {
            bool areTagsNotEmpty = false;
            foreach (var loadedModule in loadedDevice.Modules)
            {
                // Matches on module index and order number; for DeviceID 774 a module with index
                // above 0 also matches on index alone, but only while no difference has been
                // recorded yet.
                var module = modules.FirstOrDefault(s => s.Module.ModuleIndex == loadedModule.ModuleIndex && (s.Module.OrderNumber == loadedModule.OrderNumber || (!notMatchingModules.Any() && Device.DeviceID == 774 && s.Module.ModuleIndex > 0)));
                if (module != null)
                {
                    // The group's channels for this module in their listed order, which is used
                    // for positional matching.
                    var channels = ChannelGroups.Channels.Where(p => p.Module == module).ToList();
                    for (int i = 0; i < loadedModule.Channels.Count; i++)
                    {
                        // Loaded channels beyond the number shown in the view are ignored.
                        if (i >= channels.Count)
                        {
                            break;
                        }

                        var loadedChannel = loadedModule.Channels[i];
                        var viewChannel = channels[i];
                        // For DeviceID 786 and 794 channels are matched by absolute channel number
                        // instead of position, and a loaded channel with no such number becomes a
                        // difference.
                        if (Device.DeviceID == 786 || Device.DeviceID == 794)
                        {
                            viewChannel = channels.FirstOrDefault(p => p.AbsoluteChannelNumber == loadedChannel.Number);
                        }

                        if (viewChannel != null)
                        {
                            if (assignTags)
                            {
                                viewChannel.ChannelDataContext.Address = loadedChannel.LogicalAddress;
                                viewChannel.ChannelDataContext.ChannelSymbol = loadedChannel.TagName;
                                viewChannel.ChannelDataContext.Comment = loadedChannel.Comment;
                            }
                            else
                            {
                                areTagsNotEmpty = areTagsNotEmpty || !string.IsNullOrEmpty(viewChannel.ChannelDataContext.Address) || !string.IsNullOrEmpty(viewChannel.ChannelDataContext.ChannelSymbol) || !string.IsNullOrEmpty(viewChannel.ChannelDataContext.Comment);
                            }
                        }
                        else
                        {
                            // A loaded channel without a matching view channel is recorded under
                            // its module's difference entry.
                            GetOrCreateDifferences(notMatchingModules, loadedModule, module.Module).Channels.Add(loadedChannel);
                        }
                    }
                }
                else
                {
                    // An unmatched module is recorded together with whichever scanned module
                    // shares its index, or alone if none does.
                    var sameNumberModule = modules.FirstOrDefault(s => s.Module.ModuleIndex == loadedModule.ModuleIndex);
                    GetOrCreateDifferences(notMatchingModules, loadedModule, sameNumberModule?.Module);
                }
            }

            return areTagsNotEmpty;
        }

        /// <summary>
        /// Keeps one difference entry per loaded module, creating it on first use, so repeated
        /// calls add channels to the same entry.
        /// </summary>
        private ProtocolModuleChannelDifferences GetOrCreateDifferences(Dictionary<IModule, ProtocolModuleChannelDifferences> notMatchingModules, IModule loadedModule, IModule scannedModule = null)
        {
            if (!notMatchingModules.TryGetValue(loadedModule, out var differences))
            {
                differences = scannedModule == null ? new ProtocolModuleChannelDifferences(loadedModule) : new ProtocolModuleChannelDifferences(loadedModule, scannedModule);
                notMatchingModules[loadedModule] = differences;
            }

            return differences;
        }

        /// <summary>
        /// Unknown text falls back to Planned; every state is compared, ignoring case, with its
        /// description in every available language and with its enum name, and the last match wins,
        /// so files written under another UI language still map.
        /// </summary>
        private ModulesInterop.ProtocolChannelState GetStatus(string status)
        {
            ModulesInterop.ProtocolChannelState state = ModulesInterop.ProtocolChannelState.Planned;
            var languages = LanguageManager.Instance.Languages;

            foreach (ModulesInterop.ProtocolChannelState value in Enum.GetValues(typeof(ModulesInterop.ProtocolChannelState)))
            {
                foreach (var language in languages)
                {
                    if (status.Equals(value.GetDescription(language, ", "), StringComparison.InvariantCultureIgnoreCase))
                    {
                        state = value;
                    }
                }

                if (status.Equals(value.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    state = value;
                }
            }
            return state;
        }

        /// <summary>
        /// Uses the format with the serial number when the IM record has one, otherwise the shorter
        /// format with only name and chassis ID.
        /// </summary>
        public void SetDeviceIdentification(IDevice selectedDevice)
        {
            string deviceName = selectedDevice.ReadableNameOfStation;
            if (selectedDevice.IMRecord != null && !string.IsNullOrEmpty(selectedDevice.IMRecord.SerialNumber))
            {
                DeviceIdentification = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolModule_DeviceIndetification01, deviceName, selectedDevice.ChassisId, selectedDevice.IMRecord.SerialNumber);
            }
            else
            {
                DeviceIdentification = string.Format(Resources.Msg_IoCheckerControls_ViewModels_ProtocolModule_DeviceIndetification02, deviceName, selectedDevice.ChassisId);
            }
        }

        /// <summary>
        /// AddModuleHandlers subscribes the collection and each module; the remove-then-add inside
        /// the loop leaves each module's subscription count as AddModuleHandlers set it.
        /// </summary>
        public void SetModules(ObservableCollection<ModulesInterop.IoCheckerModule> selectedModules)
        {
            AddModuleHandlers();
            foreach (var module in selectedModules)
            {
                module.PropertyChanged -= IOCheckerModule_PropertyChanged;
                // The returned group is discarded; the call is made for its effect on
                // ChannelGroups.
                ChannelGroups.GetGroup(module);
                module.PropertyChanged += IOCheckerModule_PropertyChanged;
            }
            Refresh(selectedModules);
        }

        /// <summary>
        /// Only added modules are handled, and the work is queued on the captured dispatcher so
        /// group changes run on the creating thread after the event returns.
        /// </summary>
        private void Modules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            dispatcher.BeginInvoke(new Action(delegate ()
            {
                if (e.NewItems != null && e.NewItems.Count > 0)
                {
                    foreach (var item in e.NewItems)
                    {
                        var module = item as ModulesInterop.IoCheckerModule;
                        if (module != null)
                        {
                            module.PropertyChanged -= IOCheckerModule_PropertyChanged;
                            RecreateModuleChannels(module);
                            module.PropertyChanged += IOCheckerModule_PropertyChanged;
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// A change of IOTypes rebuilds only that module's channels, while a change of
        /// SelectedVirtualSubmodule rebinds all channels; both are queued on the dispatcher.
        /// </summary>
        public void IOCheckerModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IOTypes")
            {
                this.dispatcher.BeginInvoke(new Action(delegate ()
                {
                    this.RefreshModuleChannels(sender as ModulesInterop.IoCheckerModule);
                }));
            }
            if (e.PropertyName == "SelectedVirtualSubmodule")
            {
                this.dispatcher.BeginInvoke(new Action(delegate ()
                {
                    Refresh(this.modules);
                }));

            }
        }

        private void RefreshModuleChannels(ModulesInterop.IoCheckerModule module)
        {
            if (module != null)
            {
                RecreateModuleChannels(module);
            }
        }

        /// <summary>
        /// Removes every group with the same module index, not just the one for this instance, so a
        /// replaced module object leaves no stale group before its group is rebuilt.
        /// </summary>
        private void RecreateModuleChannels(ModulesInterop.IoCheckerModule module)
        {
            if (module != null)
            {
                var existingGroups = ChannelGroups.Groups.Where(p => p.Module.Module.ModuleIndex == module.Module.ModuleIndex).ToList();
                foreach (var group in existingGroups)
                {
                    ChannelGroups.RemoveGroup(group.Module);
                }
                ChannelGroups.GetGroup(module);
                ChannelGroups.RefreshChannels();
            }
        }

        /// <summary>
        /// Handler for UpdateModuleProtocolEvent; the payload arrives untyped and anything other
        /// than an IoCheckerModule is ignored.
        /// </summary>
        public void RefreshModuleProtocol(object module)
        {
            var refreshModule = module as ModulesInterop.IoCheckerModule;
            if (refreshModule != null)
            {
                RecreateModuleChannels(refreshModule);
                ChannelGroups.RefreshChannels();
            }
        }

        /// <summary>
        /// Only ProtocolChannelViewModel channels are rebound; one with no module of the same ident
        /// number and index resolves its data context with true instead of false.
        /// </summary>
        public void Refresh(ObservableCollection<ModulesInterop.IoCheckerModule> selectedModules)
        {
            foreach (var channel in ChannelGroups.Channels)
            {
                var legacyChannel = channel as ProtocolChannelViewModel;
                if (legacyChannel != null)
                {
                    var similarModule = selectedModules.FirstOrDefault(p => p.Module.ModuleIdentNumber == legacyChannel.ModuleIdentNumber && p.Module.ModuleIndex == legacyChannel.ModuleIndex);
                    if (similarModule != null)
                    {
                        legacyChannel.Module = similarModule;
                        legacyChannel.ResolveDataContext(false);
                    }
                    else
                    {
                        legacyChannel.ResolveDataContext(true);
                    }
                }
            }
            ChannelGroups.RefreshChannels();
        }

        public void AddModuleHandlers()
        {
            this.modules.CollectionChanged += Modules_CollectionChanged;
            foreach (var module in modules)
            {
                module.PropertyChanged += IOCheckerModule_PropertyChanged;
            }
        }

        /// <summary>
        /// Counterpart to AddModuleHandlers; until it runs, the collection and modules keep
        /// references to this view model through their event handlers.
        /// </summary>
        public void RemoveModuleHandlers()
        {
            this.modules.CollectionChanged -= Modules_CollectionChanged;
            foreach (var module in modules)
            {
                module.PropertyChanged -= IOCheckerModule_PropertyChanged;
            }
        }
    }
}
