/*
 * Keeps the ordered list of zoom entries, their visibility and the drag-to-reorder state. Entries
 * arrive through AddZoomModuleEvent and leave through RemoveZoomModuleEvent or RemoveCommand,
 * matched by DataContext reference, and each visibility change is published as
 * ShowZoomModuleEvent. When the state manager's State changes, Reset is queued on the construction
 * thread's dispatcher and clears all entries unless the state is IOChecking. The control drives
 * dragging in order: StartDragging, ChangePosition on moves over a target, StopDragging on
 * release.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Events;
using Dorroro.Gui.Common.Commands;
using Dorroro.Gui.Common.ViewModels;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Input;
using System;

namespace ModulesInterop.ModuleTemplates.ModuleZoomContainer
{
    public class ZoomContainerViewModel : ViewModelBase
    {
        #region Fields

        private IEventAggregator eventAggregator;
        private IoCheckerStateManager stateManager;
        private ObservableCollection<ZoomContainerModel> zooms;
        private RelayPrmCommand<ZoomContainerModel> removeCommand;
        private ZoomContainerModel selectedZoomModule;

        private ZoomContainerModel mouseOverZoomModule;
        private bool isVisible;
        private bool isDragging;
        /// <summary>
        /// Dispatcher of the constructing thread; Reset edits the bound collection, so it is run on
        /// this thread whichever thread raises the state change.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// Raised with null event args when a removal leaves no entries.
        /// </summary>
        public event EventHandler<EventArgs> CloseWindow;
        #endregion

        #region Constructors
        public ZoomContainerViewModel(IEventAggregator eventAggregator, IoCheckerStateManager stateManager)
        {
            dispatcher = Dispatcher.CurrentDispatcher; 
            this.eventAggregator = eventAggregator;
            this.eventAggregator.GetEvent<AddZoomModuleEvent>().Subscribe(AddModule);
            this.eventAggregator.GetEvent<RemoveZoomModuleEvent>().Subscribe(RemoveModule);
            this.stateManager = stateManager;

            // A weak subscription, so the state manager's event does not keep this view model
            // alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(
                    stateManager, "PropertyChanged", StateManager_PropertyChanged);

            Zooms = new ObservableCollection<ZoomContainerModel>();
            // The command parameter is the entry to remove; RemoveModule ignores null.
            RemoveCommand = new RelayPrmCommand<ZoomContainerModel>((p) =>
            {
                RemoveModule(p);
            });
        }
        #endregion

        #region Attributes
        public ObservableCollection<ZoomContainerModel> Zooms
        {
            get
            {
                return zooms;
            }
            set
            {
                zooms = value;
                OnPropertyChanged("Zooms");
            }
        }

        public ZoomContainerModel SelectedZoomModule
        {
            get
            {
                return selectedZoomModule;
            }
            set
            {
                selectedZoomModule = value;
                OnPropertyChanged("SelectedZoomModule");
            }
        }
        public ZoomContainerModel MouseOverZoomModule
        {
            get
            {
                return mouseOverZoomModule;
            }
            set
            {
                mouseOverZoomModule = value;
                OnPropertyChanged("MouseOverZoomModule");
            }
        }
        public bool IsDragging
        {
            get
            {
                return isDragging;
            }
            set
            {
                isDragging = value;
                OnPropertyChanged("IsDragging");
            }
        }

        public RelayPrmCommand<ZoomContainerModel> RemoveCommand
        {
            get
            {
                return removeCommand;
            }
            set
            {
                removeCommand = value;
                OnPropertyChanged("RemoveCommand");
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        #endregion

        #region Methods
        private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "State")
            {
                // BeginInvoke queues without waiting, so Reset reads State when it runs, not when
                // the change was raised.
                dispatcher.BeginInvoke((Action)(() =>
                {
                    Reset();
                }));
            }
        }
        public void Reset()
        {
            // Entries are kept only while checking is in progress; any other state removes them
            // all and hides the container.
            if (stateManager.State != IOCheckState.IOChecking)
            {
                RemoveAllZooms();
            }
        }

        public void AddModule(ZoomContainerModel container)
        {
            if (container != null)
            {
                // Adding a model whose DataContext is already shown selects the stored entry
                // instead, and the new instance is dropped.
                var existing = Zooms.FirstOrDefault(p => p.DataContext == container.DataContext);
                if (existing != null)
                {
                    SelectedZoomModule = existing;
                }
                else
                {
                    Zooms.Add(container);
                }
                // Published on every non-null add, even when the add only reselects an existing
                // entry.
                IsVisible = true;
                eventAggregator.GetEvent<ShowZoomModuleEvent>().Publish(IsVisible);
            }
        }
        public void RemoveModule(ZoomContainerModel container)
        {
            if (container != null)
            {
                // The content is collapsed even if no matching entry is found in Zooms.
                IModuleViewModel vm = container.DataContext as IModuleViewModel;
                if (vm != null)
                {
                    vm.IsExpanded = false;
                }

                // Looked up by DataContext, so a different model instance with the same content
                // still removes the stored entry.
                var zoomContainer = Zooms.FirstOrDefault(p => p.DataContext == container.DataContext);
                if (zoomContainer != null)
                {
                    Zooms.Remove(zoomContainer);
                }
                // Checked even when nothing was removed, so a removal on an empty list still
                // raises CloseWindow and publishes false.
                if (Zooms.Count == 0)
                {
                    if (CloseWindow != null)
                    {
                        CloseWindow(this, null);
                    }

                    IsVisible = false;
                    eventAggregator.GetEvent<ShowZoomModuleEvent>().Publish(IsVisible);
                }
            }
        }

        public void RemoveAllZooms()
        {
            // Collapses every content before clearing; false is published even when the list was
            // already empty.
            foreach (var zoomModel in Zooms)
            {
                IModuleViewModel vm = zoomModel.DataContext as IModuleViewModel;
                if (vm != null)
                {
                    vm.IsExpanded = false;
                }
            }

            Zooms.Clear();

            IsVisible = false;
            eventAggregator.GetEvent<ShowZoomModuleEvent>().Publish(IsVisible);
        }

        public void StartDragging()
        {
            // Without a selected entry no drag starts; the control then retries on each later
            // move.
            if (SelectedZoomModule != null)
            {
                IsDragging = true;
            }
        }

        public void StopDragging()
        {
            if (IsDragging)
            {
                MouseOverZoomModule = null;
                IsDragging = false;
                // Resets the application-wide cursor override to none.
                Mouse.OverrideCursor = null;
            }
        }
        public void ChangePosition()
        {
            if (SelectedZoomModule != null && MouseOverZoomModule != null && SelectedZoomModule != MouseOverZoomModule)
            {
                // r holds the moved entry, which is reassigned to SelectedZoomModule after the
                // move so its change notification is raised.
                var r = SelectedZoomModule;

                // Example: with [A,B,C,D], A selected and C hovered, C's index is 2; removing A
                // gives [B,C,D] and inserting at 2 gives [B,C,A,D]. Selecting D and hovering B
                // gives index 1 and [A,D,B,C]: moving down lands after the target, moving up
                // before it.
                var selectedIndex = Zooms.IndexOf(MouseOverZoomModule);
                var targetIndex = selectedIndex;
                Zooms.Remove(SelectedZoomModule);
                // targetIndex equals Count when the target was last and the selected entry stood
                // before it, e.g. [A,B] with A selected and B hovered gives [B,A] through Add.
                if (targetIndex < Zooms.Count)
                {
                    Zooms.Insert(targetIndex, r);
                }
                else
                {
                    Zooms.Add(r);
                }

                SelectedZoomModule = r;
                // Cleared so no further reorder happens until the pointer enters another item.
                MouseOverZoomModule = null;
            }
        }
        #endregion
    }
}
