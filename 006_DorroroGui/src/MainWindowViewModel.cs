/*
 * The view model behind the main window. It holds the window's bindable state: title, icon,
 * header, which of the logo or navigation is shown, the toolbars, the help column and the busy
 * indicator. Nearly all traffic goes through the Prism event aggregator. Its commands publish
 * events such as refresh, relayout, copy, paste and select all, and its subscriptions set its own
 * properties when other parts publish title, header, icon, screen or toolbar changes. Shutdown
 * saves state and then announces the shutdown; MainWindow calls it from its Closing handler.
 */
namespace Dorroro.Gui
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using Dorroro.Common.Interfaces;
    using Dorroro.Domain;
    using Dorroro.Gui.Common.Controls;
    using Dorroro.Gui.Common.Events;
    using Dorroro.Gui.Properties;
    using Dorroro.Utilities;
    using Dorroro.Utilities.SerializableCollections;

    using Prism.Events;

    using Sinetplan.Domain.Network;

    using Velteza.Services.Interfaces;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Interfaces;
    using Velteza.UI.Common.ViewModels;

    /// <summary>
    /// Main window viewmodel.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        private readonly IDataGridManager dataGridManager;

        private readonly IEventAggregator eventAggregator;

        private readonly INetworkScannerManager scannerManager;

        /// <summary>
        /// Used only by Shutdown, to save the options.
        /// </summary>
        private IOptionsManagerV2 optionsManager;

        private string collectingText;

        private bool isWaiting;

        private RelayCommand refreshCommand;

        private RelayCommand relayoutCommand;

        private RelayCommand helpCommand;

        private RelayCommand copyCommand;

        private RelayCommand pasteCommand;

        private RelayCommand selectAllCommand;

        private bool helpVisible;

        private bool bottomToolbarVisible;

        private string title;

        private ImageSource icon;

        /// <summary>
        /// Remembers the help column width while help is hidden. It starts at 0.3 star, so the
        /// first time help opens, its column takes 0.3 of the star-sized space.
        /// </summary>
        private GridLength storedHelpColumnWidth;

        private GridLength helpColumnWidth;

        private RelayCommand findCommand;

        private bool isLogoVisible;

        private bool isNavigationVisible;

        private bool isTopToolbarVisible;

        private SerializableCollection<IDevice> findDevices;

        private string mainHeader;

        /// <summary>
        /// Stays true until help is opened for the first time, so the initial help page is
        /// requested only once per instance.
        /// </summary>
        private bool isFirst = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel"/> class.
        /// </summary>
        /// <param name="eventAggregator"> The event aggregator.</param>
        /// <param name="scannerManager"> The Scanner Manager.</param>
        /// <param name="optionsManager"> The options manager.</param>
        /// <param name="dataGridManager"> The data grid manager.</param>
        public MainWindowViewModel(
            IEventAggregator eventAggregator, INetworkScannerManager scannerManager, IOptionsManagerV2 optionsManager, IDataGridManager dataGridManager)
        {
            this.dataGridManager = dataGridManager;

            this.optionsManager = optionsManager;
            this.eventAggregator = eventAggregator;
            this.scannerManager = scannerManager;

            // Reports progress on SplashStatusEvent as the first step of construction, before any
            // other setup runs.
            this.eventAggregator.GetEvent<SplashStatusEvent>().Publish(Resources.Msg_DorroroGui_MainWindowViewModel_InitDorroroWindow);
            this.storedHelpColumnWidth = new GridLength(0.3, GridUnitType.Star);
            // The help column starts collapsed at 0 pixels. The stored 0.3 star width is only
            // applied when help is first toggled on.
            this.HelpColumnWidth = new GridLength(0, GridUnitType.Pixel);

            this.optionsManager = optionsManager;

            // These three commands are built eagerly because MainWindow runs them on F5, F4 and
            // F1. Copy, Paste and SelectAll are built lazily in their getters instead.
            this.RefreshCommand = new RelayCommand(p => this.Refresh());
            this.RelayoutCommand = new RelayCommand(p => this.Relayout());
            this.HelpCommand = new RelayCommand(p => this.ShowHelp());

            // Starts on the logo screen with navigation hidden. This runs before the
            // subscriptions, so its NavigationButtonStateEvent goes out during construction.
            this.ChangeMainScreen(true);
            this.eventAggregator.GetEvent<ToggleHelpEvent>().Subscribe(this.ToggleHelp);
            // The event payload is written straight into BottomToolbarVisible, with no handler
            // method in between.
            this.eventAggregator.GetEvent<ToggleBottomBarEvent>().Subscribe(value => this.BottomToolbarVisible = value);
            this.eventAggregator.GetEvent<ChangeMainScreenEvent>().Subscribe(this.ChangeMainScreen);
            this.eventAggregator.GetEvent<ChangeTopToolbarEvent>().Subscribe(this.ChangeTopToolbar);
            this.eventAggregator.GetEvent<CollectingDataEvent>().Subscribe(this.CollectingData);
            this.eventAggregator.GetEvent<ChangeTitleEvent>().Subscribe(this.ChangeTitle);
            this.eventAggregator.GetEvent<ChangeMainHeaderEvent>().Subscribe(this.ChangeMainHeader);
            this.eventAggregator.GetEvent<ChangeIconEvent>().Subscribe(this.ChangeIcon);

            // Do this to initialize serialization
            try
            {
                // Clones a throwaway Device and a throwaway AnpDevice. Any exception is swallowed,
                // so construction always goes on past this block.
                IDevice dev = new Device();
                dev.Clone();
                IAnpDevice anpDev = new AnpDevice();
                anpDev.Clone();
            }
            catch
            {
            }

            // Matches the collapsed help column, so the first ToggleHelp takes the opening branch.
            this.HelpVisible = false;
            this.BottomToolbarVisible = true;

            this.MainHeader = Resources.Msg_DorroroGui_MainWindow_Dorroro;
        }

        public string MainHeader
        {
            get => this.mainHeader;
            set
            {
                this.mainHeader = value;
                this.OnPropertyChanged("MainHeader");
            }
        }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        /// <remarks>
        /// This command refreshes the current view.
        /// </remarks>
        public RelayCommand RefreshCommand
        {
            get { return this.refreshCommand; }
            set
            {
                this.refreshCommand = value;
                this.OnPropertyChanged("RefreshCommand");
            }
        }

        /// <summary>
        /// Gets or sets the relayout command.
        /// </summary>
        /// <remarks>
        /// This command relayouts the topology.
        /// </remarks>
        public RelayCommand RelayoutCommand
        {
            get { return this.relayoutCommand; }
            set { this.relayoutCommand = value;
                  this.OnPropertyChanged("RelayoutCommand");
            }
        }

        /// <summary>
        /// Gets or sets the help command.
        /// </summary>
        /// <remarks>
        /// This command toggles the help.
        /// </remarks>
        public RelayCommand HelpCommand
        {
            get { return this.helpCommand; }
            set
            {
                this.helpCommand = value;
                this.OnPropertyChanged("HelpCommand");
            }
        }

        /// <summary>
        /// Each of these lazy commands is created on its first get and reused after that, so
        /// bindings always receive the same instance.
        /// </summary>
        public RelayCommand CopyCommand => this.copyCommand ?? (this.copyCommand = new RelayCommand(p => this.Copy()));

        public RelayCommand PasteCommand => this.pasteCommand ?? (this.pasteCommand = new RelayCommand(p => this.Paste()));

        public RelayCommand SelectAllCommand => this.selectAllCommand ?? (this.selectAllCommand = new RelayCommand(p => this.SelectAll()));
        public bool HelpVisible
        {
            get => this.helpVisible;
            set
            {
                this.helpVisible = value;
                this.OnPropertyChanged("HelpVisible");
            }
        }

        public bool BottomToolbarVisible
        {
            get => this.bottomToolbarVisible;
            set
            {
                this.bottomToolbarVisible = value;
                this.OnPropertyChanged("BottomToolbarVisible");
            }
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                this.title = value;
                this.OnPropertyChanged("Title");
            }
        }

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                return this.icon;
            }

            set
            {
                this.icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        public GridLength HelpColumnWidth
        {
            get => this.helpColumnWidth;
            set
            {
                this.helpColumnWidth = value;
                this.OnPropertyChanged("HelpColumnWidth");
            }
        }

        public RelayCommand FindCommand
        {
            get => this.findCommand;
            set
            {
                this.findCommand = value;
                this.OnPropertyChanged("FindCommand");
            }
        }

        public bool IsLogoVisible
        {
            get => this.isLogoVisible;
            set
            {
                this.isLogoVisible = value;
                this.OnPropertyChanged("IsLogoVisible");
            }
        }

        public bool IsNavigationVisible
        {
            get => this.isNavigationVisible;
            set
            {
                this.isNavigationVisible = value;
                this.OnPropertyChanged("IsNavigationVisible");
            }
        }

        public bool IsTopToolbarVisible
        {
            get => this.isTopToolbarVisible;
            set
            {
                this.isTopToolbarVisible = value;
                this.OnPropertyChanged("IsTopToolbarVisible");
            }
        }

        public SerializableCollection<IDevice> FindDevices
        {
            get => this.findDevices;
            set
            {
                this.findDevices = value;
                this.OnPropertyChanged("FindDevices");
            }
        }

        public bool IsWaiting
        {
            get => this.isWaiting;
            set
            {
                this.isWaiting = value;
                this.OnPropertyChanged("IsWaiting");
            }
        }

        public string CollectingText
        {
            get => this.collectingText;
            set
            {
                this.collectingText = value;
                this.OnPropertyChanged("CollectingText");
            }
        }

        #region Methods

        /// <summary>
        /// Order matters here: grid data and options are saved and the scanner is stopped before
        /// ShutdownEvent is published with a null payload. Subscribers therefore react only after
        /// the state has been persisted.
        /// </summary>
        public void Shutdown()
        {
            this.dataGridManager.Save();
            this.optionsManager.SaveOptions();
            this.scannerManager.Stop();
            this.eventAggregator.GetEvent<ShutdownEvent>().Publish(null);
        }

        /// <summary>
        /// Refresh, Relayout, Copy, Paste and SelectAll only publish their event with a null
        /// payload. The actual work is done by whoever subscribes.
        /// </summary>
        private void Refresh()
        {
            this.eventAggregator.GetEvent<RefreshEvent>().Publish(null);
        }

        private void Relayout()
        {
            this.eventAggregator.GetEvent<RelayoutTopologyEvent>().Publish(null);
        }

        private void ShowHelp()
        {
            // The help command and ToggleHelpEvent share the same toggle, so F1 and an event both
            // flip the same state.
            this.ToggleHelp(null);
        }

        /// <summary>
        /// The text is always set to the same resource string, whatever the flag is. Passing false
        /// hides the indicator through IsWaiting, but the text stays set.
        /// </summary>
        private void CollectingData(bool isCollectingData)
        {
            this.CollectingText = Resources.Msg_DorroroGui_MainWindowViewModel_CollectingData;
            this.IsWaiting = isCollectingData;
        }

        /// <summary>
        /// Logo and navigation are always opposites. For example, false hides the logo, shows
        /// navigation, and publishes the ToggleHome button state as false.
        /// </summary>
        private void ChangeMainScreen(bool isLogoVisible)
        {
            this.IsLogoVisible = isLogoVisible;
            this.IsNavigationVisible = !isLogoVisible;
            this.eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleHome", this.IsLogoVisible));
        }

        /// <summary>
        /// Driven only by ChangeTopToolbarEvent; it just passes the flag through to
        /// IsTopToolbarVisible.
        /// </summary>
        private void ChangeTopToolbar(bool isTopToolbarVisible)
        {
            this.IsTopToolbarVisible = isTopToolbarVisible;
        }

        /// <summary>
        /// The parameter is ignored; each call flips HelpVisible. Closing saves the current column
        /// width and sets the column to Auto. Opening restores the saved width. Trace: on the first
        /// open the column goes from 0 px to 0.3*. If the column is later 200 px when help closes,
        /// 200 px is stored and the column becomes Auto; the next open restores 200 px.
        /// </summary>
        private void ToggleHelp(object param)
        {
            if (this.HelpVisible)
            {
                this.HelpVisible = false;
                this.storedHelpColumnWidth = this.HelpColumnWidth;
                this.HelpColumnWidth = GridLength.Auto;
                // ClosingHelpEvent is published only on the closing branch, after the width has
                // been stored.
                this.eventAggregator.GetEvent<ClosingHelpEvent>().Publish(null);
            }
            else
            {
                this.HelpVisible = true;
                this.HelpColumnWidth = this.storedHelpColumnWidth;

                // NavigateHelpEvent with the bundled document path is sent only on the first
                // opening. RequestHelpEvent is sent on every opening.
                if (this.isFirst)
                {
                    this.isFirst = false;
                    this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs("CoreModules\\Help\\docContent.html"));
                }

                this.eventAggregator.GetEvent<RequestHelpEvent>().Publish(null);
            }
        }

        /// <summary>
        /// Set through ChangeTitleEvent; the payload replaces the title unchanged, and null is
        /// passed on as it is.
        /// </summary>
        private void ChangeTitle(string newTitle)
        {
            this.Title = newTitle;
        }

        private void ChangeMainHeader(string newMainHeader)
        {
            // ChangeMainHeaderEvent replaces the header text that the constructor set from
            // resources.
            this.MainHeader = newMainHeader;
        }

        /// <summary>
        /// The payload string is parsed with new Uri(string), which throws UriFormatException on a
        /// relative string. The image is then loaded with BitmapFrame.Create and assigned to Icon.
        /// </summary>
        private void ChangeIcon(string newIconUri)
        {
            this.Icon = BitmapFrame.Create(new Uri(newIconUri));
        }

        private void Copy()
        {
            this.eventAggregator.GetEvent<CopyEvent>().Publish(null);
        }

        private void Paste()
        {
            this.eventAggregator.GetEvent<PasteEvent>().Publish(null);
        }

        private void SelectAll()
        {
            this.eventAggregator.GetEvent<SelectAllEvent>().Publish(null);
        }

        #endregion Methods
    }
}
