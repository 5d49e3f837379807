/*
 * Presents the topology manager's offline snapshots as a filtered view and lets the user select,
 * remove or load them. The view over the snapshot collection is filtered by FileFilter, and the
 * filter is reassigned after every change to that collection, which makes the view re-evaluate its
 * items. Removal asks for confirmation, publishes RemoveSnapshotEvent and then asks the manager to
 * remove the file. Loading and comparison only publish Prism events and leave the work to their
 * subscribers.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Services;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class FileListViewModel : ViewModelBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IMessageBoxService messageBoxService;
        private OfflineSnapshot selectedFile;
        private readonly ITopologyManager topologyManager;  
        private RelayCommand removeCommand;
        private bool isOnlineVisible;
        private ICollectionView files;
        private readonly CollectionViewSource filesViewSource;    

        public FileListViewModel(ITopologyManager topologyManager, IEventAggregator eventAggregator, IMessageBoxService messageBoxService)
        {
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;
            this.topologyManager = topologyManager;
            this.RemoveCommand = new RelayCommand(p => this.RemoveSelectedFile());
            // A weak subscription, so the manager's collection holds no strong reference to this
            // view model and does not keep it alive.
            WeakEventManager<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>.AddHandler(this.topologyManager.OfflineSnapshots, "CollectionChanged", this.OfflineSnapshots_CollectionChanged);
            // Filtering acts on this view only; the manager's collection itself is left untouched.
            this.filesViewSource = new CollectionViewSource() { Source = this.topologyManager.OfflineSnapshots };
            this.Files = this.filesViewSource.View;
        }

        /// <summary>
        /// Read by FileFilter. Setting it only raises the notification and does not re-run the
        /// filter; that happens on the next change to the snapshot collection.
        /// </summary>
        public bool IsOnlineVisible
        {
            get { return this.isOnlineVisible; }
            set { this.isOnlineVisible = value; this.OnPropertyChanged("IsOnlineVisible"); }
        }

        public OfflineSnapshot SelectedFile
        {
            get { return this.selectedFile; }
            set { this.selectedFile = value; this.OnPropertyChanged("SelectedFile"); }
        }

        public RelayCommand RemoveCommand
        {
            get { return this.removeCommand; }
            set { this.removeCommand = value; this.OnPropertyChanged("RemoveCommand"); }
        }

        public ICollectionView Files 
        {
            get { return this.files; }
            set { this.files = value; this.OnPropertyChanged("Files"); }
        }

        #region INavigationAware
        /// <summary>
        /// Returning true lets Prism reuse this instance for every navigation request to its view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            /* No-op */
        }

        #endregion

        #region CollectionChanged

        /// <summary>
        /// The filter is assigned later through the dispatcher rather than inside the change
        /// notification itself. An InvalidOperationException from assigning it is swallowed.
        /// </summary>
        private void OfflineSnapshots_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(
                (Action)(() =>
                {
                    if (this.Files != null)
                    {
                        try
                        {
                            this.Files.Filter = new Predicate<object>(this.FileFilter);
                        }
                        catch (InvalidOperationException)
                        {
                            /*ignore exception*/
                        }
                    }
                }));
        }

        /// <summary>
        /// Keeps only OfflineSnapshot items that are removable, or every snapshot while
        /// IsOnlineVisible is true. A non-removable snapshot with IsOnlineVisible false is hidden,
        /// and any item that is not a snapshot is rejected.
        /// </summary>
        private bool FileFilter(object item)
        {
            var accept = false;
            var offlineSnapshot = item as OfflineSnapshot;

            if (offlineSnapshot != null)
            {
                if (offlineSnapshot.IsRemovable || this.IsOnlineVisible)
                {
                    accept = true;
                }
            }

            return accept;
        }
        #endregion

        public void SetSelectedFile(OfflineSnapshot snapshot)
        {
            this.SelectedFile = snapshot;
        }

        /// <summary>
        /// Does nothing without a selection or unless the user answers Yes. The event is published
        /// before the manager removes the file.
        /// </summary>
        public void RemoveSelectedFile()
        {
            if (this.SelectedFile != null)
            {
                var caption = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_FileList_RemoveFileTitle;
                var message = Properties.Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_FileList_RemoveFileMsg;

                if (this.messageBoxService.ShowQuestion(caption, message) == MessageBoxResult.Yes)
                {
                    this.eventAggregator.GetEvent<RemoveSnapshotEvent>().Publish(SelectedFile);
                    this.topologyManager.RemoveFile(SelectedFile);
                }
            }
        }

        public void LoadFiles(System.Collections.Generic.IEnumerable<string> files)
        {
            this.eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Publish(files);
        }

        /// <summary>
        /// Publishes the current selection as it is, including null when nothing is selected.
        /// </summary>
        public void LoadTopologyFromFile()
        {
            this.eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Publish(this.SelectedFile);
        }

        /// <summary>
        /// The event carries a null payload, so subscribers receive no data with it.
        /// </summary>
        public void RefreshComparison()
        {
            this.eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
        }
    }
}
