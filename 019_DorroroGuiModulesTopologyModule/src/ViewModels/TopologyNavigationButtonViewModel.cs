/*
 * Backs the home-page button that opens network analysis, together with the description content
 * shown for it. The constructor builds that description right away from a title key and four item
 * keys taken from the module's resources. Running the command records a statistic and then asks
 * the region manager to load the topology module's toolbar, top navigation toolbar and workspace
 * views into three main window regions. IsChecked is bindable state that this class never sets
 * itself.
 */
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Regions;
using Dorroro.Gui.Modules.TopologyModule.Properties;
using Dorroro.Gui.Modules.TopologyModule.Views;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Localization;
using System.Windows.Input;

namespace Dorroro.Gui.Modules.TopologyModule.ViewModels;
public class TopologyNavigationButtonViewModel : ViewModelBase
{
    #region Priate Fields

    private readonly IRegionManager regionManager;
    private readonly IStatisticsManager statisticsManager;
    private bool isChecked;

    #endregion

    #region Properties

    private DescriptionViewModel description;

    #endregion


    #region Constructors

    public TopologyNavigationButtonViewModel(IRegionManager regionManager, IStatisticsManager statisticsManager)
    {
        this.regionManager = regionManager;
        this.statisticsManager = statisticsManager;

        // Initialize has to run here so Description is already filled before any binding reads it;
        // it assigns through the property, so a change notification is raised.
        this.Initialize();
    }

    #endregion


    #region Commands
    private RelayCommand showTopologyModuleView;

    public ICommand ShowTopologyModuleView
    {
        get
        {
            // Created on first read and cached; the parameter passed by the binding is ignored.
            showTopologyModuleView = showTopologyModuleView ?? new RelayCommand(p => ShowTopologyModule());
            return showTopologyModuleView;
        }
    }
    #endregion

    #region Public Properties

    public DescriptionViewModel Description
    {
        get { return description; }
        set
        {
            description = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    public bool IsChecked
    {
        get { return this.isChecked; }
        set
        {
            this.isChecked = value;
            OnPropertyChanged(nameof(IsChecked));
        }
    }
    #endregion


    #region Methods

    private void Initialize()
    {
        this.Description = new DescriptionViewModel();
        // nameof passes the resource property name as a key, not the resource text; renaming a
        // resource property updates these keys, and a name that does not exist fails to compile.
        this.Description.Title = new TranslationData(nameof(Resources.Msg_DorroroAnalysis_NaviButtonVM_DescrTitle), true);
        // Items are appended in order 01 to 04; calling Initialize again would replace Description
        // with a new object rather than append duplicates.
        this.Description.Items.Add(new TranslationData(nameof(Resources.Msg_DorroroAnalysis_NaviButtonVM_DescrDescr01), true));
        this.Description.Items.Add(new TranslationData(nameof(Resources.Msg_DorroroAnalysis_NaviButtonVM_DescrDescr02), true));
        this.Description.Items.Add(new TranslationData(nameof(Resources.Msg_DorroroAnalysis_NaviButtonVM_DescrDescr03), true));
        this.Description.Items.Add(new TranslationData(nameof(Resources.Msg_DorroroAnalysis_NaviButtonVM_DescrDescr04), true));
    }

    private void ShowTopologyModule()
    {
        statisticsManager.IncrementStatisticsRecord("Home_NetworkAnalysis");

        // View names come from typeof(...).Name, so they must match the names the views are
        // registered under for Prism navigation; the toolbar is requested first and the workspace
        // last.
        this.regionManager.RequestNavigate(MainWindowRegions.TopToolbarRegion, typeof(TopologyToolbar).Name);
        this.regionManager.RequestNavigate(MainWindowRegions.NavigationToolbarRegion, typeof(TopologyToolbarTop).Name);
        this.regionManager.RequestNavigate(MainWindowRegions.WorkspaceRegion, typeof(TopologyWorkspace).Name);
    }

    #endregion
}
