/*
 * Contract for a module's view model in the IO check. It carries the module with its category and
 * direction, and builds channel view models through CreateDataRepresentation, returning them
 * singly by index or as an observable collection. It takes raw IO bytes and indexed record data,
 * lists the module's records, and holds selection, expansion and zoom state for its view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Dorroro.Domain;
using Dorroro.Utilities;
using Dorroro.Gui.Common.Commands;



namespace ModulesInterop
{
    public interface IModuleViewModel
    {
        #region PROPERTIES

        IoCheckerModule         Module              { get; set; }
        IoCheckerModuleCategory ModuleCategory      { get; set; }
        IoTestModuleInOut       ModuleInOut         { get; set; }
        bool                    IsSelected          { get; set; }
        bool                    IsExpanded          { get; set; }
        bool                    IsExpandable        { get; set; }
        RelayCommand            ShowZoomCommand     { get; set; }

        #endregion

        void CreateDataRepresentation();
        IChannelViewModel GetChannelDataRepresentation(int index);
        ObservableCollection<IChannelViewModel> GetChannelData();
        void ShowZoomWindow();
        List<IModuleRecord> GetRecords();

        void ProcessIoData(byte[] ioData);
        void ProcessRecord(int recordIndex, byte[] recordData);
        void SendStopData();

        /// <summary>
        /// Drops the channel data, before the module leaves the check.
        /// </summary>
        void Clear();
    }
}
