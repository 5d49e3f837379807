using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Interfaces;
using Dorroro.Gui.Common.DeviceContextMenu;
using Dorroro.Gui.Common.Events.DeviceList;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.TopologyControl.Comparison;
using Dorroro.TopologyControl.CustomGraph;
using Dorroro.TopologyControl.DeviceEncapsulations;
using Dorroro.TopologyControl.Enums;
using Dorroro.TopologyControl.Helpers;
using Prism.Events;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Services.Events;
using Velteza.UI.Common.ViewModels;
using WPFExtensions.Controls;

namespace Dorroro.TopologyControl.ViewModels
{
    /// <summary>
    /// What the topology views (online, snapshot, comparison, configuration) share: zoom and view
    /// state, the selection, highlighting of devices, search results and AR domains in a graph, and
    /// printing and relayout of the shown topology.
    /// </summary>
    public abstract class TopologyControlViewModel : ViewModelBase, IDisposable
    {
        private ViewEnum activeView;
        private bool isMapControlEnabled;
        private bool isTranslateToObjectEnabled;
        private bool reduceDetails;
        private double zoom = 1;
        private ZoomControlModes zoomMode = ZoomControlModes.Original;
        private object highlightedVertexControl;
        private ICommand deviceDoubleClickCommand;
        private bool updateLayoutTrigger;
        private bool isClearNeeded;
        private bool isInResetState;

        protected TopologyControlViewModel(IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IOptionsManagerV2 optionsManager,
            IDialogService dialogService, ICommunicationManager communicationManager, INetworkCoreManager networkCoreManager, IArDomainManager arDomainManager)
        {
            EventAggregator = eventAggregator;
            MessageBoxService = messageBoxService;
            OptionsManager = optionsManager;
            DialogService = dialogService;
            CommunicationManager = communicationManager;
            NetworkCoreManager = networkCoreManager;
            ArDomainManager = arDomainManager;
        }

        protected IEventAggregator EventAggregator { get; }

        protected IMessageBoxService MessageBoxService { get; }

        protected IOptionsManagerV2 OptionsManager { get; }

        protected IDialogService DialogService { get; }

        protected ICommunicationManager CommunicationManager { get; }

        protected INetworkCoreManager NetworkCoreManager { get; }

        protected IArDomainManager ArDomainManager { get; }

        /// <summary>
        /// The element that printing renders (a FrameworkElement): the view sets its topology
        /// image once loaded. Typed object, like HighlightedVertexControl, so that the view model
        /// needs no WPF control type until it prints.
        /// </summary>
        public object PrintableArea { get; set; }

        /// <summary>
        /// The vertices selected together (for example with a frame or Ctrl+click).
        /// </summary>
        public ObservableCollection<DorroroVertex> SelectedVertices { get; } = new ObservableCollection<DorroroVertex>();

        public ViewEnum ActiveView
        {
            get => activeView;
            set
            {
                activeView = value;
                OnPropertyChanged(nameof(ActiveView));
            }
        }

        public bool IsMapControlEnabled
        {
            get => isMapControlEnabled;
            set
            {
                isMapControlEnabled = value;
                OnPropertyChanged(nameof(IsMapControlEnabled));
            }
        }

        /// <summary>
        /// While true, the view pans to a vertex when it gets highlighted.
        /// </summary>
        public bool IsTranslateToObjectEnabled
        {
            get => isTranslateToObjectEnabled;
            set
            {
                isTranslateToObjectEnabled = value;
                OnPropertyChanged(nameof(IsTranslateToObjectEnabled));
            }
        }

        /// <summary>
        /// Large topologies draw their vertices with less detail.
        /// </summary>
        public bool ReduceDetails
        {
            get => reduceDetails;
            set
            {
                reduceDetails = value;
                OnPropertyChanged(nameof(ReduceDetails));
            }
        }

        public double Zoom
        {
            get => zoom;
            set
            {
                zoom = value;
                OnPropertyChanged(nameof(Zoom));
            }
        }

        public ZoomControlModes ZoomMode
        {
            get => zoomMode;
            set
            {
                zoomMode = value;
                OnPropertyChanged(nameof(ZoomMode));
            }
        }

        /// <summary>
        /// The vertex control (GraphSharp) the view shows highlighted.
        /// </summary>
        public object HighlightedVertexControl
        {
            get => highlightedVertexControl;
            set
            {
                highlightedVertexControl = value;
                OnPropertyChanged(nameof(HighlightedVertexControl));
            }
        }

        /// <summary>
        /// The comparison that matches the devices of two topologies (comparison and configuration views).
        /// </summary>
        public TopologyAdvancedComparison AdvancedComparisonHelper { get; set; }

        /// <summary>
        /// Run when a device of the graph is double-clicked; each view sets its own.
        /// </summary>
        public ICommand DeviceDoubleClickCommand
        {
            get => deviceDoubleClickCommand;
            set
            {
                deviceDoubleClickCommand = value;
                OnPropertyChanged(nameof(DeviceDoubleClickCommand));
            }
        }

        /// <summary>
        /// A toggle: each change asks the view to lay the graph out again.
        /// </summary>
        public bool UpdateLayoutTrigger
        {
            get => updateLayoutTrigger;
            set
            {
                updateLayoutTrigger = value;
                OnPropertyChanged(nameof(UpdateLayoutTrigger));
            }
        }

        /// <summary>
        /// Set when the shown graph was cleared and must be built again from the next topology.
        /// </summary>
        public bool IsClearNeeded
        {
            get => isClearNeeded;
            set
            {
                isClearNeeded = value;
                OnPropertyChanged(nameof(IsClearNeeded));
            }
        }

        /// <summary>
        /// True from an ordered reset until the view sees the scanner's answer (or gives up).
        /// </summary>
        public bool IsInResetState
        {
            get => isInResetState;
            set
            {
                isInResetState = value;
                OnPropertyChanged(nameof(IsInResetState));
            }
        }

        /// <summary>
        /// Clears the highlight and the selection.
        /// </summary>
        public abstract void UnselectAll();

        /// <summary>
        /// Finds the vertex of the device among the created vertices; null when the graph does not
        /// hold the device.
        /// </summary>
        protected DorroroVertex HighlightVertex(IDevice device, ObservableDictionary<IDevice, DorroroVertex> createdDevices)
        {
            if (device == null || createdDevices == null)
                return null;

            if (createdDevices.TryGetValue(device, out var vertex))
                return vertex;

            return createdDevices.Values.FirstOrDefault(v => v.DeviceData?.Device == device);
        }

        /// <summary>
        /// The first search result that is a device of the graph; null when none is.
        /// </summary>
        protected IDevice HighlightSearchResults(IList<ISearchable> results, ObservableDictionary<IDevice, DorroroVertex> createdDevices)
        {
            if (results == null || createdDevices == null)
                return null;

            return results.OfType<IDevice>().FirstOrDefault(d => HighlightVertex(d, createdDevices) != null);
        }

        /// <summary>
        /// Selects the vertex's device in the device list beside the topology (none for null).
        /// </summary>
        protected void HighlightDeviceInDeviceList(DorroroVertex vertex)
        {
            EventAggregator.GetEvent<HighlightDeviceInDeviceListEvent>().Publish(vertex?.DeviceData?.Device);
        }

        protected void HighlightArDomain(HighlightArDomainEventArgs args, ObservableDictionary<IDevice, DorroroVertex> createdDevices)
        {
            ArDomainManager.HighlightArDomain(args, ToDeviceData(createdDevices));
        }

        protected void HideArDomain(ObservableDictionary<IDevice, DorroroVertex> createdDevices, ContextMenuType menuType)
        {
            ArDomainManager.HideArDomain(ToDeviceData(createdDevices), menuType);
        }

        /// <summary>
        /// Fits the shown graph into the view again at its original scale.
        /// </summary>
        protected void Relayout(object parameter)
        {
            Zoom = 1;
            ZoomMode = ZoomControlModes.Fill;
        }

        /// <summary>
        /// Saves the shown topology to the file the user picks: XPS or BMP by its extension,
        /// otherwise PNG.
        /// </summary>
        protected void PrintElement(bool print)
        {
            if (!print || !(PrintableArea is FrameworkElement printableArea))
                return;

            var result = DialogService.ShowSaveFileDialog("TopologyPrint", DialogType.InitialDir);
            if (!result.PathSelected)
                return;

            using (var printing = new TopologyPrinting(MessageBoxService))
            {
                var extension = Path.GetExtension(result.FullPath);
                if (string.Equals(extension, ".xps", StringComparison.OrdinalIgnoreCase))
                    printing.SaveToXps(printableArea, result.FullPath);
                else if (string.Equals(extension, ".bmp", StringComparison.OrdinalIgnoreCase))
                    printing.SaveToBmp(printableArea, result.FullPath);
                else
                    printing.SaveToPng(printableArea, result.FullPath);
            }
        }

        /// <summary>
        /// Resets the devices (or interfaces) to factory settings, the one farthest from this PC
        /// in the graph first, so that no reset cuts the path to a device still waiting for its own.
        /// </summary>
        protected void OrderedResetAll(IList<IPnInterfaceBase> resetDevices, TopologyViewModel topology)
        {
            if (resetDevices == null || resetDevices.Count == 0 || topology == null)
                return;

            new TopologyOrderedReset().CalculateResetDistance(topology.Graph);
            var vertices = topology.CreatedDevices.Values.Where(v => v.DeviceData?.Device != null).ToList();
            var ordered = resetDevices
                .Select(item => new { Item = item, Vertex = vertices.FirstOrDefault(v => v.DeviceData.Device == item || v.DeviceData.Device.HasMac(item.MAC)) })
                .OrderByDescending(p => p.Vertex?.ResetDistance ?? 0)
                .ToList();

            IsInResetState = true;
            foreach (var entry in ordered)
            {
                var device = entry.Vertex?.DeviceData.Device as Device ?? entry.Item as Device;
                (device?.DeviceControl as IDeviceControl)?.FactoryReset(entry.Item.MAC);
            }
        }

        public virtual void Dispose()
        {
            SelectedVertices.Clear();
            HighlightedVertexControl = null;
            PrintableArea = null;
        }

        private static IList<DeviceData> ToDeviceData(ObservableDictionary<IDevice, DorroroVertex> createdDevices)
        {
            return createdDevices?.Values.Select(v => v.DeviceData).ToList() ?? new List<DeviceData>();
        }
    }
}
