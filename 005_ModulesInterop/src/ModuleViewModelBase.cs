/*
 * Base view model for one IO checker module: it exposes selection, expansion and channel data as
 * bindable properties and opens one zoom window that every instance shares. ShowZoomWindow creates
 * that window on first use, then adds this module to it or removes it, through the module's event
 * aggregator, depending on IsExpanded. The window closes when the main window closes or when the
 * module's state manager reports a State change. The window's own Closing handler resets the
 * shared field, so the next call builds a new window. Derived view models override the virtual
 * data hooks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Prism.Ioc;
using Dorroro.Gui.Common.Commands;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop
{
  public class ModuleViewModelBase : ViewModelBase, IModuleViewModel
  {
    private IoCheckerModule module;
    private IoCheckerModuleCategory moduleCategory;
    private IoTestModuleInOut moduleInOut = IoTestModuleInOut.None;
    private bool isSelected;
    private bool isExpanded;
    /// <summary>
    /// Static, so at most one zoom window exists across all module view models; null means none is
    /// open and the next ShowZoomWindow creates one.
    /// </summary>
    private static ModuleTemplates.ModuleZoomContainer.ZoomContainerWindow zoomWindow;
    private RelayCommand showZoomCommand;
    private RelayCommand showErrorCommand;
    /// <summary>
    /// Captured in the constructor, so it is the dispatcher of the thread that built this view
    /// model; state-change notifications are marshalled back onto it.
    /// </summary>
    private Dispatcher dispatcher;
    private bool isExpandable;
    private ModuleTemplates.HeadModule.ViewModels.IntegratedHeadModuleViewModel headModuleVm;
    private ObservableCollection<IChannelViewModel> channelData;

    public ModuleViewModelBase()
    {
      ShowZoomCommand = new RelayCommand(p => ShowZoomWindow());

      ShowErrorCommand = new RelayCommand(p => ShowErrorMessage());

      ChannelData = new ObservableCollection<IChannelViewModel>();

      this.dispatcher = Dispatcher.CurrentDispatcher;
    }

    public ModuleViewModelBase(IoCheckerModule module, IoCheckerModuleCategory category)
    {
      this.Module = module;
      this.ModuleCategory = category;

      ShowZoomCommand = new RelayCommand(p => ShowZoomWindow());

      ShowErrorCommand = new RelayCommand(p => ShowErrorMessage());

      ChannelData = new ObservableCollection<IChannelViewModel>();

      this.dispatcher = Dispatcher.CurrentDispatcher;
    }

    public ModuleTemplates.HeadModule.ViewModels.IntegratedHeadModuleViewModel HeadModuleVm
    {
      get
      {
        // Built lazily from the Module current at first access; assigning Module afterwards does
        // not rebuild it.
        this.headModuleVm = this.headModuleVm ?? new ModuleTemplates.HeadModule.ViewModels.IntegratedHeadModuleViewModel(this.Module);
        return this.headModuleVm;
      }
    }

    public IoCheckerModule Module
    {
      get { return this.module; }
      set
      {
        this.module = value;
        OnPropertyChanged("Module");
      }
    }

    public IoCheckerModuleCategory ModuleCategory
    {
      get { return this.moduleCategory; }
      set
      {
        this.moduleCategory = value;
        OnPropertyChanged("ModuleCategory");
      }
    }

    public IoTestModuleInOut ModuleInOut
    {
      get { return this.moduleInOut; }
      set
      {
        this.moduleInOut = value;
        OnPropertyChanged("ModuleInOut");
      }
    }

    public bool IsSelected
    {
      get { return this.isSelected; }
      set
      {
        this.isSelected = value;
        OnPropertyChanged("IsSelected");
      }
    }

    public bool IsExpanded
    {
      get { return this.isExpanded; }
      set
      {
        this.isExpanded = value;
        OnPropertyChanged("IsExpanded");
      }
    }

    public bool IsExpandable
    {
      get { return this.isExpandable; }
      set
      {
        this.isExpandable = value;
        OnPropertyChanged("IsExpandable");
      }
    }

    public RelayCommand ShowZoomCommand
    {
      get
      {
        return this.showZoomCommand;
      }

      set
      {
        this.showZoomCommand = value;
        OnPropertyChanged("ShowZoomCommand");
      }
    }

    public RelayCommand ShowErrorCommand
    {
      get
      {
        return showErrorCommand;
      }

      set
      {
        showErrorCommand = value;
        OnPropertyChanged("ShowErrorCommand");
      }
    }

    public ObservableCollection<IChannelViewModel> ChannelData { get => channelData; set { channelData = value; OnPropertyChanged("ChannelData"); } }

    public void ShowErrorMessage()
    {
    }


    /// <summary>
    /// Module must be set before this runs, because it reads Module's category, container, event
    /// aggregator and state manager.
    /// </summary>
    public void ShowZoomWindow()
    {
      var container = new ModuleTemplates.ModuleZoomContainer.ZoomContainerModel();
      var showZoom = false;
      container.DataContext = this;
      container.Category = this.Module.Category;

      // Only the call that creates the window hooks main-window closing, the window's Closing and
      // the state manager, and only that call shows the window; later calls just publish add or
      // remove events to the open window.
      if (ModuleViewModelBase.zoomWindow == null)
      {
        //Close zoom window at close of "root" window (MainWindow).
        Application.Current.MainWindow.Closing += MainWindow_Closing;

        ModuleViewModelBase.zoomWindow = Module.Container.Resolve<ModuleTemplates.ModuleZoomContainer.ZoomContainerWindow>();
        ModuleViewModelBase.zoomWindow.Closing += ZoomWindow_Closing;

        //When engine state changes, CloseZoomWindow() method should be invoked. 
        WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(this.module.StateManager, "PropertyChanged", this.StateManager_PropertyChanged);
        ModuleViewModelBase.zoomWindow.Owner = Application.Current.MainWindow;
        showZoom = true;
      }

      // An expanded module is added to the zoom window and a collapsed one is removed, using a
      // fresh container wrapper each time.
      if (this.IsExpanded)
      {
        this.Module.EventAggregator.GetEvent<AddZoomModuleEvent>().Publish(container);
      }
      else
      {
        this.Module.EventAggregator.GetEvent<RemoveZoomModuleEvent>().Publish(container);
      }
      if (showZoom)
      {
        ModuleViewModelBase.zoomWindow.Show();
      }
    }
    private void StateManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "State")
      {
        // The notification may arrive on another thread, so closing and unsubscribing are queued
        // to this view model's dispatcher; after unsubscribing, a subscription exists again only
        // when ShowZoomWindow creates a new window.
        this.dispatcher.BeginInvoke((Action)(() =>
        {
          this.CloseZoomWindow();
          WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(this.module.StateManager, "PropertyChanged", this.StateManager_PropertyChanged);
        }));
      }
    }


    private void MainWindow_Closing(object sender, CancelEventArgs e)
    {
      CloseZoomWindow();
    }

    private void CloseZoomWindow()
    {
      if (ModuleViewModelBase.zoomWindow != null)
      {
        ModuleViewModelBase.zoomWindow.Close();
      }
    }

    private void ZoomWindow_Closing(object sender, CancelEventArgs e)
    {
      // Resetting the shared field here also covers the user closing the window directly. The
      // main-window handler is removed so that creating a later window adds it back only once.
      ModuleViewModelBase.zoomWindow = null;
      Application.Current.MainWindow.Closing -= MainWindow_Closing;
    }

    public virtual IChannelViewModel GetChannelDataRepresentation(int index)
    {
      return null;
    }

    /// <summary>
    /// Returns the live ChannelData collection, so callers work on the same instance that Clear
    /// empties.
    /// </summary>
    public virtual ObservableCollection<IChannelViewModel> GetChannelData()
    {
      return ChannelData;
    }

    /// <summary>
    /// The default is an empty list, as GetChannelDataRepresentation defaults to null; derived view
    /// models override these along with the processing hooks below.
    /// </summary>
    public virtual List<IModuleRecord> GetRecords()
    {
      return new List<IModuleRecord>();
    }

    public virtual void ProcessIoData(byte[] ioData)
    {
    }

    public virtual void ProcessRecord(int recordIndex, byte[] recordData)
    {
    }

    public virtual void SendStopData()
    {
    }

    public virtual void Clear()
    {
      ChannelData.Clear();
    }

    public virtual void CreateDataRepresentation()
    {
    }
  }
}
