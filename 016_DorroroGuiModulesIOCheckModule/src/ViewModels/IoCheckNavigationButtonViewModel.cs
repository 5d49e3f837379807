/*
 * Backs an IO test navigation button. It holds the button's localized title and description, its
 * toggle state and a command that opens the IO check module. IsChecked follows
 * NavigateToIoCheckEvent, which is subscribed during construction, so any publisher of that event
 * can set or clear the button. The navigation matches IoCheckModuleNavigationButtonViewModel but
 * counts under a different statistics key.
 */
namespace Dorroro.Gui.Modules.IOCheckModule.ViewModels
{
    using System.Windows.Input;
    using Prism.Events;
    using Prism.Regions;
    using Dorroro.Common.Events;
    using Dorroro.Gui.Common.Controls;
    using Dorroro.Gui.Common.Regions;
    using Velteza.UI.Common.Commands;
    using Velteza.UI.Common.Localization;

    public class IoCheckNavigationButtonViewModel : Velteza.Common.ViewModels.ViewModelBase, Prism.Regions.INavigationAware
    {
        #region Members

        private readonly IEventAggregator eventAggregator;

        private readonly IRegionManager regionManager;
        private readonly Dorroro.Common.Interfaces.IStatisticsManager statisticsManager;
        /// <summary>
        /// Changed only by ChangeState in response to NavigateToIoCheckEvent, or by a two-way
        /// binding.
        /// </summary>
        private bool isChecked;
        private DescriptionViewModel description;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of <see cref="IoCheckNavigationButtonViewModel"/>.
        /// </summary>
        public IoCheckNavigationButtonViewModel(IEventAggregator eventAggregator,
                                                IRegionManager regionManager,
                                                Dorroro.Common.Interfaces.IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.eventAggregator = eventAggregator;
            this.regionManager = regionManager;

            this.Initialize();
        }

        #endregion Constructors

        #region Properties

        public DescriptionViewModel Description
        {
            get { return this.description; }
            set
            {
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                this.isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// The setter raises no PropertyChanged, so the command must exist before the view binds;
        /// Initialize assigns it inside the constructor.
        /// </summary>
        public ICommand ShowIOCheckModuleView { get; set; }

        #endregion Properties

        #region Methods

        private void Initialize()
        {
            // Built in code from resource keys: one title and a single description item.
            this.Description = new DescriptionViewModel();
            this.Description.Title = new TranslationData("Msg_IOCheck_NaviButtonVM_DescrTitle", true);
            this.Description.Items.Add(new TranslationData("Msg_IOCheck_NaviButtonVM_DescrDescr", true));

            this.ShowIOCheckModuleView = new RelayCommand(p => this.ShowIOCheckModule());

            // PublisherThread runs ChangeState on whichever thread publishes. The true flag makes
            // the aggregator hold a strong reference, so this instance keeps receiving events;
            // this class never unsubscribes.
            this.eventAggregator.GetEvent<Common.Events.IOCheck.NavigateToIoCheckEvent>().Subscribe(ChangeState, ThreadOption.PublisherThread, true);
        }

        private void ChangeState(bool state)
        {
            // The event payload becomes the button's checked state directly: true checks it, false
            // clears it.
            this.IsChecked = state;
        }

        private void ShowIOCheckModule()
        {
            // Uses a different counter key from the main navigation bar's button, so the two entry
            // points are counted separately.
            this.statisticsManager.IncrementStatisticsRecord("Home_IoTest");

            // The toolbar is switched first, then the workspace, through a relative Uri naming the
            // view.
            this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, "IoCheckToolbar");

            var workspace = new System.Uri("IoCheckWorkspace", System.UriKind.Relative);

            this.regionManager.RequestNavigate("WorkspaceRegion", workspace);
        }

        #endregion Methods

        #region INavigationAware Members

        /// <summary>
        /// Returning true lets Prism reuse this instance on every navigation.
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

        #endregion INavigationAware Members
    }
}
