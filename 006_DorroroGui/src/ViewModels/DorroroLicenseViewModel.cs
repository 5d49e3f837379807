/*
 * Drives the license acceptance screen. On construction it compares the stored license version and
 * acceptance flag with the running version, resetting acceptance when they differ. It then
 * registers this application's own terms entry with the terms manager. Each change to the
 * manager's collection rebuilds a FlowDocument per entry, splitting the text around two known URLs
 * so they become clickable links. It also hooks each entry's PropertyChanged, so IsLicenseAccepted
 * stays true only while every entry is accepted. The accept command, gated by that flag, saves the
 * options and populates the main window regions; navigating here with everything accepted skips
 * straight through.
 */
namespace Dorroro.Gui.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Linq;
  using System.Reflection;
  using System.Windows.Documents;
  using System.Windows.Input;
  using System.Windows.Navigation;
  using Dorroro.Common.Logging;
  using Dorroro.Gui.Common.Events;
  using Dorroro.Gui.Common.Services;
  using Velteza.UI.Common.Services;
  using Dorroro.Gui.Common.TermsAndConditionsManagement;
  using Prism.Events;
  using Prism.Regions;
  using Velteza.Common.Extensions;
  using Velteza.Services.Interfaces;
  using Velteza.Services.Localization;
  using Velteza.UI.Common.Commands;
  using Velteza.UI.Common.Extensions;
  using Velteza.UI.Common.ViewModels;

  public class DorroroLicenseViewModel : ViewModelBase, INavigationAware
  {
    #region fields

    private readonly IMessageBoxService messageBoxService;
    private readonly IRegionManager regionManager;
    private readonly IEventAggregator eventAggregator;
    private readonly IOptionsManagerV2 optionsManager;

    private ITermsAndConditionsManager termsAndConditionsManager;
    private bool isLicenseAccepted;
    private readonly INotifyCollectionChanged moduleLicensesCollection;

    private RelayCommand acceptLicenseCommand;
    private RelayCommand closeCommand;

    #endregion

    #region ctor

    public DorroroLicenseViewModel(IEventAggregator eventAggregator, IMessageBoxService messageBoxService, IRegionManager regionManager, IOptionsManagerV2 optionsManager, ITermsAndConditionsManager termsAndConditionsManager)
    {
      this.messageBoxService = messageBoxService;
      this.regionManager = regionManager;
      this.eventAggregator = eventAggregator;
      this.optionsManager = optionsManager;
      this.termsAndConditionsManager = termsAndConditionsManager;

      // The manager's collection must implement INotifyCollectionChanged. The handler is attached
      // before RegisterDorroroTermsAndConditions adds this entry, so a change notification raised
      // by that add reaches it.
      this.moduleLicensesCollection = TermsAndConditionsManager.ModuleTermsAndConditions;
      this.moduleLicensesCollection.CollectionChanged += this.LicensCoollection_CollectionChanged;

      this.RegisterDorroroTermsAndConditions();
    }

    private void RegisterDorroroTermsAndConditions()
    {
      // A missing LicenseVersion or IsLicenseAccepted option falls back to an empty string or
      // false; both count as not up to date below.
      var version = string.Empty;
      var versionResult = this.optionsManager.GetOptionValue<string>("LicenseVersion");
      if (versionResult.IsSuccess)
      {
        version = versionResult.Value;
      }

      var isAccepted = false;
      var isAcceptedResult = this.optionsManager.GetOptionValue<bool>("IsLicenseAccepted");
      if (isAcceptedResult.IsSuccess)
      {
        isAccepted = isAcceptedResult.Value;
      }

      var currentVersion = Velteza.Common.ApplicationInfo.Version.GetAboutDialogVersion();

      var isUpToDate = false;
      // Acceptance carries over only when it was accepted for exactly this version. For example,
      // stored "1.2" with current "1.2" is up to date, while current "1.3" or an empty stored
      // version is not.
      if (isAccepted && !string.IsNullOrEmpty(version) && string.Equals(currentVersion, version, StringComparison.InvariantCulture))
      {
        isUpToDate = true;
      }
      else
      {
        // The current version is recorded and acceptance cleared, so the user must accept again
        // before the accept command is enabled.
        this.optionsManager.SetOptionValue("LicenseVersion", currentVersion);
        this.optionsManager.SetOptionValue("IsLicenseAccepted", false);
      }

      // The callback writes each acceptance change straight into the options. These are only
      // persisted by SaveOptions in OpenDorroro.
      var licenseData = new ModuleTermsAndConditions(new TranslationData("Msg_DorroroGui_DorroroLicenseWorkspace_DorroroBasic"), new TranslationData("Msg_DorroroGui_DorroroLicenseWorkspace_DorroroAdditionalInfo"), new TranslationData("Msg_DorroroGui_DorroroLicenseWorkspace_WarrantyAndSecurity"), new TranslationData("Msg_DorroroGui_DorroroLicenseWorkspace_AlreadyAccepted"), Velteza.Common.ApplicationInfo.Version, isUpToDate, accepted => this.optionsManager.SetOptionValue("IsLicenseAccepted", accepted));

      this.termsAndConditionsManager.AddTermsAndConditions(licenseData);
    }

    /// <summary>
    /// Detaches the handlers this instance attached to each entry and to the collection.
    /// </summary>
    ~DorroroLicenseViewModel()
    {
      foreach (var item in TermsAndConditionsManager.ModuleTermsAndConditions)
      {
        ((ViewModelBase)item).PropertyChanged -= this.ModuleLicenseOnPropertyChanged;
      }

      this.moduleLicensesCollection.CollectionChanged -= this.LicensCoollection_CollectionChanged;
    }

    #endregion

    #region event handling

    /// <summary>
    /// Runs on every collection change: it rebuilds the document of every entry, hooks its
    /// PropertyChanged, and then recomputes the combined acceptance.
    /// </summary>
    private void LicensCoollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      foreach (var item in TermsAndConditionsManager.ModuleTermsAndConditions)
      {
        item.TermsDocument = this.CreateFlowDocument(item);
        ((ViewModelBase)item).PropertyChanged += this.ModuleLicenseOnPropertyChanged;
      }

      this.RefreshLicenseAcceptance();
    }

    private void ModuleLicenseOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "IsLicenseAccepted")
      {
        this.RefreshLicenseAcceptance();
      }
    }

    private void RefreshLicenseAcceptance()
    {
      // Enumerable.All returns true for an empty collection, so acceptance is false only when at
      // least one registered entry is unaccepted.
      this.IsLicenseAccepted = this.termsAndConditionsManager.ModuleTermsAndConditions.All(x => x.IsLicenseAccepted);
    }

    #endregion

    #region props

    public ITermsAndConditionsManager TermsAndConditionsManager
    {
      get
      {
        return this.termsAndConditionsManager;
      }

      set
      {
        this.termsAndConditionsManager = value;
        this.OnPropertyChanged(nameof(this.TermsAndConditionsManager));
      }
    }

    public bool IsLicenseAccepted
    {
      get
      {
        return this.isLicenseAccepted;
      }

      set
      {
        this.isLicenseAccepted = value;
        this.OnPropertyChanged(nameof(this.IsLicenseAccepted));
      }
    }

    #endregion

    #region commands

    public ICommand AcceptLicenseCommand
    {
      get
      {
        // CanExecute follows IsLicenseAccepted, so the button stays disabled until every entry is
        // accepted; OpenDorroro checks the flag again.
        return this.acceptLicenseCommand ?? (this.acceptLicenseCommand = new RelayCommand(_ => this.OpenDorroro(), _ => this.IsLicenseAccepted));
      }
    }

    public ICommand CloseCommand
    {
      get
      {
        return this.closeCommand ?? (this.closeCommand = new RelayCommand(_ => this.CloseDorroro()));
      }
    }

    #endregion

    #region methods

    private void OpenDorroro()
    {
      if (this.IsLicenseAccepted)
      {
        // A failed save is only logged; navigation still goes ahead with the in-memory options.
        var saveResult = this.optionsManager.SaveOptions();
        if (saveResult.IsFailure)
        {
          DorroroLogger.Error(saveResult.ErrorMessage);
        }

        // The home workspace and the basic toolbar are navigated to first, then the notification,
        // about-toolbar, help and home views are registered into their regions.
        this.regionManager.RequestNavigate("WorkspaceRegion", "AboutDorroroWorkspace");
        this.regionManager.RequestNavigate("ToolbarRegion", "BasicToolbarView");
        this.regionManager.RegisterViewWithRegion("NotificationRegion", typeof(Views.ConnectionIndicatorView));
        this.regionManager.RegisterViewWithRegion("AboutToolbarRegion", typeof(Views.HelpNavigationButton));
        this.regionManager.RegisterViewWithRegion("HelpRegion", typeof(Gui.Common.WpfControls.Views.HelpControl));
        this.regionManager.RegisterViewWithRegion("HomeRegion", typeof(Views.HomeNavigationButton));
      }
    }

    private void CloseDorroro()
    {
      this.eventAggregator.GetEvent<CloseDorroroEvent>().Publish(null);
    }

    private FlowDocument CreateFlowDocument(ModuleTermsAndConditions moduleTermsAndConditions)
    {
      var flowDocument = new FlowDocument();
      flowDocument.PageWidth = 860;
      // The page width depends on the UI language: 1050 for German, 900 for every other language.
      flowDocument.PageWidth = LanguageManager.Instance.CurrentUICulture.TwoLetterISOLanguageName == "de" ? 1050 : 900;
      var paragraph = new Paragraph();
      var licenseText = moduleTermsAndConditions.LicenseText.Value;

      var urls = new List<string>()
      {
        "https://support.industry.siemens.com",
        "http://www.siemens.com/industrialsecurity"
      };

      // Each part equal to a listed URL becomes a Hyperlink, and all other text becomes a plain
      // Run, keeping the original order inside one paragraph.
      foreach (var part in this.SplitToParts(licenseText, urls))
      {
        if (urls.Contains(part))
        {
          var hyperlink = new Hyperlink();
          hyperlink.NavigateUri = new Uri(part);
          hyperlink.Inlines.Add(part);
          hyperlink.RequestNavigate += this.Link_RequestNavigate;
          hyperlink.IsEnabled = true;
          paragraph.Inlines.Add(hyperlink);
        }
        else
        {
          paragraph.Inlines.Add(new Run(part));
        }
      }

      flowDocument.Blocks.Add(paragraph);
      return flowDocument;
    }

    /// <summary>
    /// Cuts the text into alternating plain and URL parts by calling GetNextPart until the position
    /// reaches the end. For example, with url "XY" and "ab XY cd" the parts are "ab ", "XY" and "
    /// cd". An empty string gives an empty list.
    /// </summary>
    public List<string> SplitToParts(string str, List<string> urls)
    {
      var result = new List<string>();
      var curPos = 0;
      while (curPos < str.Length)
      {
        var part = this.GetNextPart(ref curPos, str, urls);
        result.Add(part);
      }

      return result;
    }

    public string GetNextPart(ref int idx, string str, List<string> urls)
    {
      // Only a match that starts before the last character is accepted, because a candidate must
      // be strictly below this start value.
      var firstIndex = str.Length - 1;
      var foundSubString = string.Empty;
      foreach (var url in urls)
      {
        // The search ignores case, but the returned part is the list entry itself, which is why
        // urls.Contains in CreateFlowDocument recognises it.
        var curIndex = str.IndexOf(url, idx, StringComparison.OrdinalIgnoreCase);
        // The earliest match wins; on a tie the URL listed first is kept, because the comparison
        // is strict.
        if (curIndex >= 0 && curIndex < firstIndex)
        {
          firstIndex = curIndex;
          foundSubString = url;
        }
      }

      // No further URL: the rest of the text is returned as one part and the position moves to the
      // end, which stops the loop in SplitToParts.
      if (string.IsNullOrWhiteSpace(foundSubString))
      {
        var result = str.Substring(idx, str.Length - idx);

        // Set position to end
        idx = str.Length;
        return result;
      }

      // A URL that starts at the current position is returned whole, and the position skips past
      // it; otherwise the text up to the URL is returned first.
      if (idx == firstIndex)
      {
        idx += foundSubString.Length;
        return foundSubString;
      }

      var foundString = str.Substring(idx, firstIndex - idx);
      idx = firstIndex;
      return foundString;
    }

    #endregion

    #region Public methods

    /// <inheritdoc />
    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
      return true;
    }

    /// <inheritdoc />
    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
      this.eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(this.ShowHelp);
      this.eventAggregator.GetEvent<ToggleBottomBarEvent>().Publish(true);
    }

    /// <inheritdoc />
    public void OnNavigatedTo(NavigationContext navigationContext)
    {
      this.eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(this.ShowHelp);
      this.eventAggregator.GetEvent<ChangeTitleEvent>().Publish("DORRORO - Siemens");
      this.eventAggregator.GetEvent<ChangeIconEvent>().Publish("pack://application:,,,/Dorroro;component/Img/dorroro.ico");

      // If every entry is already accepted, the license screen is passed over and the application
      // opens directly.
      if (this.IsLicenseAccepted)
      {
        this.OpenDorroro();
      }
      else
      {
        // The bottom bar is hidden while acceptance is pending; OnNavigatedFrom shows it again.
        this.eventAggregator.GetEvent<ToggleBottomBarEvent>().Publish(false);
      }

      this.ShowHelp(null);
    }

    private void ShowHelp(object param)
    {
      this.eventAggregator.GetEvent<NavigateHelpEvent>().Publish(new NavigateHelpEventArgs("CoreModules\\Help\\docContent.html"));
    }

    private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
      // Hands the clicked link's absolute URI to Process.Start.
      Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
    }

    #endregion
  }
}
