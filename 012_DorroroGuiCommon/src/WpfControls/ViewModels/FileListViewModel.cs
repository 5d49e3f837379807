/*
 * Shows the offline topology snapshots held by the topology manager and lets the user remove one
 * or request topology actions on it. The constructor wraps the manager's shared OfflineSnapshots
 * collection in a filtered ICollectionView, which the view binds to through Files. Removal,
 * loading and comparison are not done here. Each one publishes a Prism event, and only removal
 * also calls the manager directly. SelectedFile is the shared state that the remove and load
 * actions act on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Prism.Events;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Snapshots;
using Dorroro.Domain;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Properties;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;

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
        private object offlineSnapshotsLock = new object();
        private readonly CollectionViewSource filesViewSource;

        public FileListViewModel(ITopologyManager topologyManager, IEventAggregator eventAggregator, IMessageBoxService messageBoxService)
        {
            this.eventAggregator = eventAggregator;
            this.messageBoxService = messageBoxService;

            this.topologyManager = topologyManager;

            // RemoveSelectedFile asks for confirmation itself, so the command ignores its
            // parameter and never disables.
            RemoveCommand = new RelayCommand(_ => RemoveSelectedFile());

            // Registers a lock object with WPF so that collection change notifications raised off
            // the UI thread can be observed. This is done before the view is created over the same
            // collection.
            BindingOperations.EnableCollectionSynchronization(this.topologyManager.OfflineSnapshots, offlineSnapshotsLock);

            filesViewSource = new CollectionViewSource
            {
                Source = this.topologyManager.OfflineSnapshots
            };

            // Files is the default view of the manager's collection, so it shows the same items
            // and is only narrowed by FileFilter.
            Files = filesViewSource.View;
            // The filter hides non-removable snapshots unless IsOnlineVisible is set.
            Files.Filter = FileFilter;
        }

        /// <summary>
        /// FileFilter reads this value each time the view evaluates an item.
        /// </summary>
        public bool IsOnlineVisible
        {
            get => isOnlineVisible;
            set
            {
                isOnlineVisible = value;
                OnPropertyChanged(nameof(IsOnlineVisible));
            }
        }

        public OfflineSnapshot SelectedFile
        {
            get => selectedFile;
            set
            {
                selectedFile = value;
                OnPropertyChanged(nameof(SelectedFile));
            }
        }

        public RelayCommand RemoveCommand
        {
            get => removeCommand;
            set
            {
                removeCommand = value;
                OnPropertyChanged(nameof(RemoveCommand));
            }
        }

        public ICollectionView Files
        {
            get => files;
            set
            {
                files = value;
                OnPropertyChanged(nameof(Files));
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this existing instance for any navigation to its view
        /// instead of creating a new one.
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
        }

        private void OfflineSnapshots_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The filter is reassigned through the dispatcher so that the view re-evaluates every
            // item.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                if (Files != null)
                {
                    try
                    {
                        Files.Filter = FileFilter;
                    }
                    catch (InvalidOperationException)
                    {
                        // May happen if list is currently modified
                    }
                }
            }));
        }

        /// <summary>
        /// Only OfflineSnapshot items can pass, and any other object or null is hidden. For
        /// example, a snapshot with IsRemovable false is shown only while IsOnlineVisible is true.
        /// </summary>
        private bool FileFilter(object item)
        {
            var result = false;
            
            var file = item as OfflineSnapshot;

            if (file != null)
            {
                if (file.IsRemovable || IsOnlineVisible)
                {
                    result = true;
                }
            }

            return result;
        }

        public void SetSelectedFile(OfflineSnapshot snapshot)
        {
            SelectedFile = snapshot;
        }

        /// <summary>
        /// Does nothing without a selection. If the user answers anything but Yes, neither the
        /// event nor the removal happens.
        /// </summary>
        public void RemoveSelectedFile()
        {
            if (SelectedFile != null)
            {
                var title = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_FileList_RemoveFileTitle;
                var message = Resources.Msg_DorroroGuiCommon_WpfControls_ViewModels_FileList_RemoveFileMsg;

                var result = messageBoxService.ShowQuestion(title, message);
                if (result == System.Windows.MessageBoxResult.Yes)
                {
                    // The removal event is published before the manager removes the file, so the
                    // order of these two calls is kept.
                    eventAggregator.GetEvent<RemoveSnapshotEvent>().Publish(SelectedFile);
                    topologyManager.RemoveFile(SelectedFile);
                }
            }
        }

        public void LoadFiles(IEnumerable<string> files)
        {
            eventAggregator.GetEvent<LoadSnapshotTopologyEvent>().Publish(files);
        }

        public void LoadTopologyFromFile()
        {
            eventAggregator.GetEvent<LoadSelectedTopologyEvent>().Publish(SelectedFile);
        }
        /// <summary>
        /// Publishes with a null payload, so subscribers get no snapshot and must use their own
        /// state.
        /// </summary>
        public void RefreshComparison()
        {
            eventAggregator.GetEvent<RefreshTopologyComparisonEvent>().Publish(null);
        }
    }
}
