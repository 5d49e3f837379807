/*
 * Keeps the pair of snapshots chosen for comparison and pushes it into the comparison data
 * manager. The file list is the topology manager's OfflineSnapshots, shown through a collection
 * view and synchronized for WPF bindings under a private lock. A pair arrives in two ways. One is
 * a SelectSnapshotsForComparisonEvent carrying exactly two snapshots. The other is the user
 * toggling SelectedFile, where online topologies first pass a network adapter check whose callback
 * decides between select and unselect. Selection changes end in LoadTopologies, which orders the
 * pair by list position (or clears both slots) and asks the data manager to reload; IsCompared on
 * each snapshot is set to track membership in the selected list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Modules.ComparisonModule.DataManagement;
using Dorroro.Gui.Modules.ComparisonModule.Events;
using Dorroro.Gui.Modules.ComparisonModule.Properties;
using Dorroro.Domain;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;

namespace Dorroro.Gui.Modules.ComparisonModule.ViewModels
{
    public class ComparisonFileListViewModel : ViewModelBase
    {
        #region Fields

        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private readonly ITopologyManager topologyManager;
        /// <summary>
        /// Holds at most two snapshots: NewSelectedSnapshots clears it before adding two, and
        /// SelectTopology evicts one before adding a third.
        /// </summary>
        private readonly ObservableCollection<OfflineSnapshot> selectedTopologies;
        private OfflineSnapshot selectedFile;
        /// <summary>
        /// Lock handed to WPF so bound views can observe OfflineSnapshots changes raised on other
        /// threads.
        /// </summary>
        private Object offlineSnapshotsLock = new Object();
        private ICollectionView files;
        private RelayCommand selectTopologyCommand;
        private RelayCommand removeCommand;
        private IComparisonDataManager comparisonDataManager;

        #endregion Fields

        #region Constructors

        public ComparisonFileListViewModel(ITopologyManager topologyManager, IEventAggregator eventAggregator, 
            IMessageBoxService messageBoxService, IComparisonDataManager comparisonDataManager)
        {
            ComparisonDataManager = comparisonDataManager;
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.topologyManager = topologyManager;
            // Registered for the same collection that the view below is built over.
            BindingOperations.EnableCollectionSynchronization(this.topologyManager.OfflineSnapshots, this.offlineSnapshotsLock);
            Files = new CollectionViewSource { Source = this.topologyManager.OfflineSnapshots }.View;
            selectedTopologies = new ObservableCollection<OfflineSnapshot>();
            eventAggregator.GetEvent<SelectSnapshotsForComparisonEvent>().Subscribe(NewSelectedSnapshots);
        }

        #endregion Constructors

        #region Commands

        public ICommand SelectTopologyCommand
        {
            get
            {
                // Created on first access and the same instance is returned afterwards.
                selectTopologyCommand = selectTopologyCommand ?? new RelayCommand(p => SelectTopology());
                return selectTopologyCommand;
            }
        }

        public ICommand RemoveCommand
        {
            get
            {
                // RemoveSelectedFile receives the command parameter, which need not be
                // SelectedFile.
                removeCommand = removeCommand ?? new RelayCommand(RemoveSelectedFile);
                return removeCommand;
            }
        }
        #endregion Command

        #region ViewModelProperties

        public OfflineSnapshot SelectedFile
        {
            get { return selectedFile; }
            set
            {
                selectedFile = value;
                OnPropertyChanged("SelectedFile");
            }
        }

        public IComparisonDataManager ComparisonDataManager
        {
            get { return comparisonDataManager; }
            set
            {
                comparisonDataManager = value;
                OnPropertyChanged("ComparisonDataManager");
            }
        }

        public ICollectionView Files
        {
            get { return files; }
            set
            {
                files = value;
                OnPropertyChanged("Files");
            }
        }

        #endregion ViewModelProperties

        #region Methods

        /// <summary>
        /// Handles an externally requested pair: any count other than two is ignored and the
        /// previous selection is left untouched. Otherwise each incoming snapshot is loaded if
        /// needed, matched to an existing list entry by file path, added to the list when it is
        /// new, and swapped for the online entry when they share a Topology.
        /// </summary>
        private void NewSelectedSnapshots(System.Collections.Generic.IList<OfflineSnapshot> snapshots)
        {
            if (snapshots.Count != 2)
            {
                return;
            }

            // Clear the flags of the old pair before the list itself, or those snapshots would
            // stay marked as compared.
            foreach (var selectedTopology in selectedTopologies)
            {
                selectedTopology.IsCompared = false;
            }
            selectedTopologies.Clear();

            foreach (var snapshot in snapshots)
            {
                if (!snapshot.IsLoaded)
                {
                    snapshot.Topology = Topology.Deserialize(snapshot.FilePath);
                }
                
                OfflineSnapshot existingSnapshot = null;
                if (!string.IsNullOrWhiteSpace(snapshot.FilePath))
                {
                    // Case-insensitive path match, so a file already in the list is reused instead
                    // of appearing twice; entries without a path are skipped.
                    existingSnapshot = topologyManager.OfflineSnapshots
                        .Where(sn => !string.IsNullOrWhiteSpace(sn.FilePath))
                        .FirstOrDefault(sn => sn.FilePath.Equals(snapshot.FilePath, StringComparison.OrdinalIgnoreCase));
                }

                if (existingSnapshot == null)
                {
                    existingSnapshot = snapshot;
                }

                // Adds only if neither this instance nor another entry holding the same Topology
                // object is already listed.
                if (!topologyManager.OfflineSnapshots.Contains(existingSnapshot) && topologyManager.OfflineSnapshots.All(sn => sn.Topology != existingSnapshot.Topology))
                {
                    topologyManager.OfflineSnapshots.Add(existingSnapshot);
                }
                
                // Only the first online entry in the list is considered.
                var onlineSnapshot = topologyManager.OfflineSnapshots.FirstOrDefault(sn => sn.Topology != null && sn.Topology.IsOnline);

                
                if (onlineSnapshot != null && existingSnapshot.Topology == onlineSnapshot.Topology)
                {
                    onlineSnapshot.IsCompared = true;
                    selectedTopologies.Add(onlineSnapshot);
                }
                else
                {
                    existingSnapshot.IsCompared = true;
                    selectedTopologies.Add(existingSnapshot);
                }
            }
            // Set in incoming order, but LoadTopologies overwrites both in list order: an event
            // giving [B, A] with A at index 0 and B at index 3 ends with FirstTopology = A.
            comparisonDataManager.FirstTopology = selectedTopologies[0];
            comparisonDataManager.SecondTopology = selectedTopologies[1];
            SelectedFile = selectedTopologies[0];
            LoadTopologies();
        }

        /// <summary>
        /// Does nothing unless the parameter is an OfflineSnapshot and the user answers Yes;
        /// removal then goes to the data manager, the topology manager and the local selection,
        /// which reloads.
        /// </summary>
        public void RemoveSelectedFile(object removedTopologyFile)
        {
            var removedFile = removedTopologyFile as OfflineSnapshot;
            if (removedFile != null
                && messageBoxService.ShowQuestion(Resources.Msg_ComparisonModule_FileList_Remove_Title, Resources.Msg_ComparisonModule_FileList_Remove_Message) == System.Windows.MessageBoxResult.Yes)
            {
                ComparisonDataManager.RemoveSnapshot(removedFile);
                topologyManager.RemoveFile(removedFile);
                UnselectFile(removedFile);
            }
        }

        

        /// <summary>
        /// Online topologies are not toggled directly; the adapter check is published with
        /// NetworkAdapterSet as its callback, which then selects or unselects.
        /// </summary>
        public void SelectTopology()
        {
            if (SelectedFile != null)
            {
                if (SelectedFile.Topology.IsOnline)
                {
                    eventAggregator.GetEvent<CheckNetworkAdapterEvent>().Publish(NetworkAdapterSet);
                }
                else
                {
                    SelectTopology(SelectedFile);
                }
            }
        }
                
        /// <summary>
        /// Toggles membership. When two are already selected, index 0 is evicted first, so
        /// selecting C with [A, B] leaves [B, C].
        /// </summary>
        private void SelectTopology(OfflineSnapshot currentFile)
        {
            if (selectedTopologies.Contains(currentFile))
            {
                currentFile.IsCompared = false;
                selectedTopologies.Remove(currentFile);
            }
            else
            {
                if (selectedTopologies.Count == 2)
                {
                    selectedTopologies[0].IsCompared = false;
                    selectedTopologies.Remove(selectedTopologies[0]);
                }
                currentFile.IsCompared = true;
                selectedTopologies.Add(SelectedFile);
            }
            LoadTopologies();  
        }

        /// <summary>
        /// With exactly two selected they are ordered by their index in OfflineSnapshots: [C, A]
        /// with A at 1 and C at 4 gives First = A, Second = C. A snapshot not in the list gets
        /// index -1 and sorts first. With fewer than two, both slots are cleared even if one is
        /// selected.
        /// </summary>
        private void LoadTopologies()
        {
            if (selectedTopologies.Count == 2)
            {
              var tempTopo = selectedTopologies.OrderBy(p => topologyManager.OfflineSnapshots.IndexOf(p)).ToList();

                ComparisonDataManager.FirstTopology = tempTopo[0];
                ComparisonDataManager.SecondTopology = tempTopo[1];
            }
            else
            {
                ComparisonDataManager.FirstTopology = null;
                ComparisonDataManager.SecondTopology = null;
            }


            //reload topologies with new selection
            ComparisonDataManager.LoadSelectedTopology();
        }



        /// <summary>
        /// False unselects SelectedFile, which still clears its flag and reloads even if it was
        /// never selected.
        /// </summary>
        private void NetworkAdapterSet(bool isAdapterSet)
        {
            if (isAdapterSet)
            {
                SelectTopology(SelectedFile);
            }
            else
            {
                UnselectFile(SelectedFile);
            }
        }

        /// <summary>
        /// Null is ignored; removing a file that is not selected changes nothing but still reloads.
        /// </summary>
        public void UnselectFile(OfflineSnapshot file)
        {
            if (file != null)
            {
                file.IsCompared = false;
                selectedTopologies.Remove(file);
                LoadTopologies();
            }
        }
        #endregion
    }
}
