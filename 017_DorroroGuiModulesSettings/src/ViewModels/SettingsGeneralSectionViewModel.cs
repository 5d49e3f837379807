/*
 * Backs the general settings page. Each bindable property mirrors one stored option: LoadOptions
 * reads the option in, and the setter writes it back through optionsManagerV2 when the user
 * changes it. A shared isLoading flag separates the two directions, so setters run during
 * LoadOptions fill fields without writing back, refreshing the scanner or running the PG/PC
 * install check. Some setters also act at once: they refresh the scanner, push the traffic limit
 * into networkCoreManager, or allow enabling controller reads only after a successful install
 * check. Navigation callbacks reload options and wire help on entry, and on exit ask the two child
 * scan view models to save their own options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Controls;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.Gui.Common.Utils;
using Dorroro.Gui.Modules.Settings.Extensions;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.DesignPatterns.Validation.GenericRules;
using Velteza.Common.Interfaces;
using Velteza.Network.Communication.Infrastructure;
using Velteza.Scanner.Common.Interfaces;
using Velteza.Scanner.Infrastructure;
using Velteza.UI.Common.Localization;
using Velteza.UI.Common.Services;
using Prism.Events;
using Prism.Regions;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
   public class SettingsGeneralSectionViewModel : ViewModelWithValidation, INavigationAware
   {
      private readonly IOptionsManagerV2 optionsManagerV2;
      private readonly INetworkCoreManager networkCoreManager;
      private readonly IEventAggregator eventAggregator;
      private readonly INetworkScannerManager scannerManager;
      private readonly INetworkAdaptersManager adaptersManager;
      /// <summary>
      /// Backing fields for the bindable properties below; each setter stores its value here before
      /// deciding whether to persist it.
      /// </summary>
      private bool automaticIpSetting;
      private bool automaticDeviceNameSetting;
      private string ipAddress;
      private string subnetMask;
      /// <summary>
      /// Built once in the constructor and used only by ValidateSubnetMask.
      /// </summary>
      private readonly Regex subnetMaskRegex;
      /// <summary>
      /// Traffic and slider bounds handed to trafficCalculator, so slider positions 1 to 100 map to
      /// traffic values between 125000 and 12500000.
      /// </summary>
      private static int TrafficMax = 12500000;
      private static int TrafficMin = 125000;
      private static int SliderMax = 100;
      private static int SliderMin = 1;
      private bool manualNetworkScanner;
      private bool readDiagnosticData;
      private bool readFiberOpticData;
      private bool readProfiEnergyData;
      /// <summary>
      /// True only while LoadOptions runs; setters check it to skip persisting, scanner refreshes
      /// and install checks for values that came from storage.
      /// </summary>
      private bool isLoading;
      /// <summary>
      /// Set only by the HelpModuleOpenedEvent subscription and read by RefreshHelp.
      /// </summary>
      private bool isHelpOpened;
      private TranslationData warningMessage;

      private ICollectionView languages;
      private ScannerConfiguration selectedScannerConfiguration;
      private CultureInfo selectedLanguage;
      private SubnetScanControlViewModel subnetScanControlViewModel;
      private IpRangeScanControlViewModel ipRangeScanControlViewModel;
      private int outputMaxTraffic;
      private bool automaticIpForwardingScanning;
      private bool readOmsDevicesFromControllers;
      private bool isIpRangeScanEnabled;
      private bool isIpRangeFilterEnabled;
      private bool readOmsInfoFromControllers;
      private bool readAssetManagementData;
      private bool readMissingSnmpInfoFromControllers;
      /// <summary>
      /// Converts between slider position and traffic value for OutputMaxTrafficPercentage and
      /// OutputMaxTraffic.
      /// </summary>
      private readonly SliderPositionToLogValueCalculator trafficCalculator;
      private readonly IPgPcChecker<ISettingsPgPcUtilities> pgPcChecker;

      public SettingsGeneralSectionViewModel(IOptionsManagerV2 optionsManagerV2, IEventAggregator eventAggregator,
         INetworkScannerManager scannerManager, ITopologyManager topologyManager, IMessageBoxService messageBoxService,
         INetworkCoreManager networkCoreManager, ILanguageManager languageManager,
         INetworkAdaptersManager adaptersManager, IPgPcChecker<ISettingsPgPcUtilities> pgPcChecker)
         : base(languageManager)
      {
         this.eventAggregator = eventAggregator;
         this.scannerManager = scannerManager;
         this.optionsManagerV2 = optionsManagerV2;
         this.networkCoreManager = networkCoreManager;
         this.adaptersManager = adaptersManager;
         this.pgPcChecker = pgPcChecker;
         subnetMaskRegex = new Regex(
            "^(((255\\.){3}(255|254|252|248|240|224|192|128|0+))|((255\\.){2}(255|254|252|248|240|224|192|128|0+)\\.0+)|((255\\.)(255|254|252|248|240|224|192|128|0+)(\\.0+){2})|((255|254|252|248|240|224|192|128|0+)(\\.0+){3}))$");
         // Must run before LoadOptions, because ReadOmsDevicesFromControllers only loads and
         // stores its value when IsProfessional is true.
         IsProfessional = ProfessionalUtils.IsProfessional();
         trafficCalculator = new SliderPositionToLogValueCalculator(SliderMax, SliderMin, TrafficMax, TrafficMin);
         // Runs before the language and child view model setup. The options it sets are not
         // written back, because isLoading is true while it runs.
         LoadOptions();


         WarningMessage = new TranslationData(nameof(Resources.Msg_DorroroSettings_ViewModels_SettingsGeneralSection_WarningMessage), true);
         Languages = CollectionViewSource.GetDefaultView(languageManager.Languages);
         // The initial culture is selected before any CurrentChanged handler is attached, so this
         // move neither re-applies the culture nor writes the Culture option.
         Languages.MoveCurrentTo(LanguageManager.CurrentUICulture);
         // Two handlers run on each change, in the order they were added: the first switches the
         // UI culture, then the second stores the culture's two-letter code (for example "de") and
         // updates topology info.
         Languages.CurrentChanged += LanguagesOnCurrentChanged;
         Languages.CurrentChanged += (s, e) =>
         {
            if (Languages.CurrentItem is CultureInfo culture)
            {
               optionsManagerV2.SetOptionValue("Culture", culture.TwoLetterISOLanguageName);
               topologyManager.UpdateTopologyInfo();
            }
         };
         // Going through the setter also runs RefreshHelp. The help-opened subscription is
         // attached only below, so isHelpOpened is still false here.
         SelectedLanguage = languageManager.CurrentUICulture;

         // Both child view models get the same options manager; OnNavigatedFrom later asks each of
         // them to save its options.
         SubnetScanControlViewModel = new SubnetScanControlViewModel(optionsManagerV2, messageBoxService, languageManager);
         IpRangeScanControlViewModel = new IpRangeScanControlViewModel(optionsManagerV2, languageManager);

         // Keeps isHelpOpened current. RefreshHelp relies on this flag when it queries the help
         // state.
         this.eventAggregator.GetEvent<HelpModuleOpenedEvent>()
            .Subscribe(e => { isHelpOpened = e; });
      }

      private void LanguagesOnCurrentChanged(object sender, EventArgs eventArgs)
      {
         // Applies the newly selected culture as the application UI culture.
         LanguageManager.CurrentUICulture = (CultureInfo)Languages.CurrentItem;
      }

      public bool IsProfessional
      {
         get => isProfessional;
         private set
         {
            isProfessional = value;
            OnPropertyChanged();
         }
      }

      public SubnetScanControlViewModel SubnetScanControlViewModel
      {
         get => subnetScanControlViewModel;
         set
         {
            subnetScanControlViewModel = value;
            OnPropertyChanged();
         }
      }

      public IpRangeScanControlViewModel IpRangeScanControlViewModel
      {
         get => ipRangeScanControlViewModel;
         set
         {
            ipRangeScanControlViewModel = value;
            OnPropertyChanged();
         }
      }
      /// <summary>
      /// Changing the language closes and reopens help around the culture switch when help is
      /// showing (see RefreshHelp).
      /// </summary>
      public CultureInfo SelectedLanguage
      {
         get => selectedLanguage;
         set
         {
            selectedLanguage = value;
            RefreshHelp(SelectedLanguage);
            OnPropertyChanged();
         }
      }

      public ICollectionView Languages
      {
         get => languages;
         set
         {
            languages = value; OnPropertyChanged();
         }
      }

      public TranslationData WarningMessage
      {
         get => warningMessage;
         set { warningMessage = value; OnPropertyChanged(); }
      }

      public bool AutomaticIpSetting
      {
         get => automaticIpSetting;
         set
         {
            automaticIpSetting = value;
            // The same pattern appears in the simple boolean setters below: the field and the
            // change notification are always updated, but the option is written only outside
            // LoadOptions.
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("AutomaticIpAssignment", automaticIpSetting);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadOmsDevicesFromControllers
      {
         get => readOmsDevicesFromControllers;
         set
         {
            // Turning the option on outside loading requires a successful PG/PC install check;
            // turning it off, or setting it during loading, skips the check. When the check fails,
            // nothing is stored and no change is raised, so a bound control snaps back on its next
            // read.
            if (isLoading || !value || (value && pgPcChecker.CheckPGPCInstall("").IsSuccess))
            {
               // Outside professional mode every assignment is dropped, even false, so the field
               // keeps its previous value.
               if (IsProfessional)
               {
                  readOmsDevicesFromControllers = value;
                  if (!isLoading)
                  {
                     optionsManagerV2.SetOptionValue("ReadOmsDevicesFromControllers",
                        readOmsDevicesFromControllers);
                  }

                  OnPropertyChanged();
               }
            }
         }
      }

      public bool AutomaticIpForwardingScanning
      {
         get => automaticIpForwardingScanning;
         set
         {
            automaticIpForwardingScanning = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("AutomaticIpForwardingScanning",
                  automaticIpForwardingScanning);
               // A change only triggers a rescan while ManualNetworkScanner is true.
               if (ManualNetworkScanner)
               {
                  eventAggregator.GetEvent<RefreshEvent>().Publish(null);
                  scannerManager.Refresh();
               }
            }

            OnPropertyChanged();
         }
      }

      public string IpAddress
      {
         get => ipAddress;
         set
         {
            ipAddress = value;
            // An invalid entry stays in the field so the view shows it with its error, but it is
            // never persisted. A valid one is normalized first, for example "0:0:0:0:0:0:0:1"
            // becomes "::1".
            if (ValidateIpAddress(ipAddress))
            {
               ipAddress = IPAddress.Parse(ipAddress).ToString();
               if (!isLoading)
               {
                  optionsManagerV2.SetOptionValue("AutomaticIpAddress", ipAddress);
               }
            }
            // Signals a change in this property's validation errors on every assignment, valid or
            // not.
            OnErrorsChanged(nameof(IpAddress));
            OnPropertyChanged();
         }
      }

      public string SubnetMask
      {
         get => subnetMask;
         set
         {
            subnetMask = value;
            if (ValidateSubnetMask(subnetMask))
            {
               subnetMask = IPAddress.Parse(subnetMask).ToString();
               if (!isLoading)
               {
                  optionsManagerV2.SetOptionValue("AutomaticSubnetMask", subnetMask);
               }
            }
            OnErrorsChanged(nameof(SubnetMask));
            OnPropertyChanged();
         }
      }

      public bool AutomaticDeviceNameSetting
      {
         get => automaticDeviceNameSetting;
         set
         {
            automaticDeviceNameSetting = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("AutomaticDeviceNameAssignment",
                  automaticDeviceNameSetting);
            }
            OnPropertyChanged();
         }
      }

      public bool ManualNetworkScanner
      {
         get => manualNetworkScanner;
         set
         {
            manualNetworkScanner = value;
            // Only switching to true starts a refresh, and only when no scan is running and an
            // adapter is selected. The refresh also clears the online topology.
            if (!isLoading && ManualNetworkScanner && !scannerManager.IsScanning && adaptersManager.IsAdapterSelected)
            {
               eventAggregator.GetEvent<RefreshEvent>().Publish(null);
               eventAggregator.GetEvent<ClearOnlineTopologyEvent>().Publish();
               scannerManager.Refresh();
            }
            if (!isLoading)
            {
               // The stored option holds the negation of this property; LoadOptions negates it
               // back when reading.
               optionsManagerV2.SetOptionValue("ManualNetworkScanner", !manualNetworkScanner);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadDiagnosticData
      {
         get => readDiagnosticData;
         set
         {
            readDiagnosticData = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("ReadDiagnosticData", readDiagnosticData);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadFiberOpticData
      {
         get => readFiberOpticData;
         set
         {
            readFiberOpticData = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("ReadFiberOpticData", readFiberOpticData);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadAssetManagementData
      {
         get => readAssetManagementData;
         set
         {
            readAssetManagementData = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("ReadAssetManagementData", readAssetManagementData);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadProfiEnergyData
      {
         get => readProfiEnergyData;
         set
         {
            readProfiEnergyData = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("ReadProfiEnergyData", readProfiEnergyData);
            }
            OnPropertyChanged();
         }
      }

      public bool ReadOmsInfoFromControllers
      {
         get => readOmsInfoFromControllers;
         set
         {
            // Uses the same install-check gate as ReadOmsDevicesFromControllers, but without the
            // professional-mode requirement.
            if (isLoading || !value || (value && pgPcChecker.CheckPGPCInstall("").IsSuccess))
            {
               readOmsInfoFromControllers = value;
               if (!isLoading)
               {
                  optionsManagerV2.SetOptionValue("ReadOmsInfoFromControllers",
                     readOmsInfoFromControllers);
               }

               OnPropertyChanged();
            }
         }
      }

      public bool ReadMissingSnmpInfoFromControllers
      {
         get => readMissingSnmpInfoFromControllers;
         set
         {
            if (isLoading || !value || (value && pgPcChecker.CheckPGPCInstall("").IsSuccess))
            {
               readMissingSnmpInfoFromControllers = value;
               if (!isLoading)
               {
                  // The option key differs from the property name; LoadOptions reads the same
                  // "ReadSnmpInfoFromControllers" key.
                  optionsManagerV2.SetOptionValue("ReadSnmpInfoFromControllers",
                     readMissingSnmpInfoFromControllers);
               }

               OnPropertyChanged();
            }
         }
      }

      public double OutputMaxTrafficPercentage
      {
         // Derived on every read from OutputMaxTraffic. It has no field of its own.
         get => trafficCalculator.CalculateSliderPosition(OutputMaxTraffic);
         set
         {
            // Routing through OutputMaxTraffic means a slider move also updates the network
            // setting, the scanner configuration and the stored option.
            OutputMaxTraffic = trafficCalculator.CalculateValue(value);
            OnPropertyChanged();
         }
      }

      public int OutputMaxTraffic
      {
         get => outputMaxTraffic;
         set
         {
            // Assigning the current value does nothing, so the network setting is pushed only on
            // real changes, including the first load from the field's initial 0.
            if (outputMaxTraffic != value)
            {
               outputMaxTraffic = value;
               // The communication limit is updated even during loading, so the stored limit takes
               // effect as soon as options are read.
               networkCoreManager.NetworkCommunicationUtilities.Settings.MaxTrafficInBytesPerSecond = value;
               if (!isLoading)
               {
                  // Mutates the selected configuration object in place and then stores the whole
                  // configuration under "ScannerConfiguration". This requires
                  // SelectedScannerConfiguration to be non-null, which LoadOptions guarantees.
                  SelectedScannerConfiguration.OutputMaxTraffic = outputMaxTraffic;
                  optionsManagerV2.SetOptionValue("ScannerConfiguration", selectedScannerConfiguration);
               }

               OnPropertyChanged();
               // The percentage has no setter path of its own, so its change is raised here.
               OnPropertyChanged(nameof(OutputMaxTrafficPercentage));
            }
         }
      }

      public ScannerConfiguration SelectedScannerConfiguration
      {
         get => selectedScannerConfiguration;
         set
         {
            selectedScannerConfiguration = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("ScannerConfiguration", selectedScannerConfiguration);
            }
            OnPropertyChanged();
         }
      }

      public bool IsIpRangeScanEnabled
      {
         get { return isIpRangeScanEnabled; }
         set
         {
            isIpRangeScanEnabled = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("IsIpRangeScanEnabled",
                  isIpRangeScanEnabled);
            }

            OnPropertyChanged();
         }
      }

      public bool IsIpRangeFilterEnabled
      {
         get { return isIpRangeFilterEnabled; }
         set
         {
            isIpRangeFilterEnabled = value;
            if (!isLoading)
            {
               optionsManagerV2.SetOptionValue("IsIpRangeFilterEnabled",
                  isIpRangeFilterEnabled);
            }

            OnPropertyChanged();
         }
      }

      private void RefreshHelp(CultureInfo selectedLanguage)
      {
         // Publishing this event is expected to produce a HelpModuleOpenedEvent that updates
         // isHelpOpened before the check below.
         eventAggregator.GetEvent<IsHelpModuleOpenedEvent>().Publish(null);
         if (isHelpOpened)
         {
            // Help is toggled off, the culture is switched, and help is toggled on again, all
            // while help is showing.
            eventAggregator.GetEvent<ToggleHelpEvent>().Publish(null);
            LanguageManager.CurrentUICulture = selectedLanguage;
            eventAggregator.GetEvent<ToggleHelpEvent>().Publish(null);
         }
      }

      private bool ValidateIpAddress(string ip)
      {
         bool isValid = false;
         if (!string.IsNullOrEmpty(ip) && !ip.Equals("0.0.0.0"))
         {
            isValid = IPAddress.TryParse(ip, out _);
         }

         return isValid;
      }

      private bool ValidateSubnetMask(string sm)
      {
         bool isValid = false;
         // Same zero and empty guard as ValidateIpAddress, but the format is checked by
         // subnetMaskRegex instead of IPAddress parsing.
         if (!string.IsNullOrEmpty(sm) && !sm.Equals("0.0.0.0"))
         {
            isValid = subnetMaskRegex.IsMatch(sm);
         }

         return isValid;
      }

      /// <summary>
      /// Handler for RequestHelpEvent, subscribed on entry and unsubscribed on exit. The argument
      /// is ignored.
      /// </summary>
      private void ShowHelp(object param)
      {
         eventAggregator.GetEvent<NavigateHelpEvent>()
            .Publish(new NavigateHelpEventArgs("CoreModules\\Help\\ohGeneralSettings.html"));
      }

      private void LoadOptions()
      {
         // Every setter below sees this flag, so values are applied without being written back.
         // The fallbacks for IP and mask are the exception and are written explicitly.
         isLoading = true;

         var result = optionsManagerV2.GetOptionValue<bool>("AutomaticIpAssignment");
         if (result.IsSuccess)
         {
            AutomaticIpSetting = result.Value;
         }

         // Skipped outside professional mode, matching the setter, which would ignore the value
         // anyway.
         result = optionsManagerV2.GetOptionValue<bool>("ReadOmsDevicesFromControllers");
         if (result.IsSuccess && IsProfessional)
         {
            ReadOmsDevicesFromControllers = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("AutomaticIpForwardingScanning");
         if (result.IsSuccess)
         {
            AutomaticIpForwardingScanning = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("AutomaticDeviceNameAssignment");
         if (result.IsSuccess)
         {
            AutomaticDeviceNameSetting = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("ReadDiagnosticData");
         if (result.IsSuccess)
         {
            ReadDiagnosticData = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("ReadFiberOpticData");
         // A missing or unreadable option turns fiber optic reading on, while the asset management
         // and ProfiEnergy reads below default to off. Most other flags keep their current value
         // when their option is missing.
         ReadFiberOpticData = result.IsFailure || result.Value;

         result = optionsManagerV2.GetOptionValue<bool>("ReadAssetManagementData");
         ReadAssetManagementData = result.IsSuccess ? result.Value : false;

         result = optionsManagerV2.GetOptionValue<bool>("ReadProfiEnergyData");
         ReadProfiEnergyData = result.IsSuccess ? result.Value : false;

         result = optionsManagerV2.GetOptionValue<bool>("ReadOmsInfoFromControllers");
         if (result.IsSuccess)
         {
            ReadOmsInfoFromControllers = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("ReadSnmpInfoFromControllers");
         if (result.IsSuccess)
         {
            ReadMissingSnmpInfoFromControllers = result.Value;
         }

         var stringResult = optionsManagerV2.GetOptionValue<string>("AutomaticIpAddress");
         if (stringResult.IsSuccess && ValidateIpAddress(stringResult.Value))
         {
            IpAddress = stringResult.Value;
         }
         else
         {
            IpAddress = "192.168.0.0";
            optionsManagerV2.SetOptionValue("AutomaticIpAddress", IpAddress);
         }

         stringResult = optionsManagerV2.GetOptionValue<string>("AutomaticSubnetMask");
         if (stringResult.IsSuccess && ValidateSubnetMask(stringResult.Value))
         {
            SubnetMask = stringResult.Value;
         }
         else
         {
            SubnetMask = "255.255.255.0";
            optionsManagerV2.SetOptionValue("AutomaticSubnetMask", SubnetMask);
         }

         var scannerConfigResult = optionsManagerV2.GetOptionValue<ScannerConfiguration>("ScannerConfiguration");
         // Ensures a non-null configuration exists before OutputMaxTraffic is set, because the
         // traffic setter and slider depend on it.
         SelectedScannerConfiguration = scannerConfigResult.IsSuccess ? scannerConfigResult.Value : new ScannerConfiguration(5, 10, 1250000);
         OutputMaxTraffic = SelectedScannerConfiguration.OutputMaxTraffic;

         result = optionsManagerV2.GetOptionValue<bool>("IsIpRangeScanEnabled");
         if (result.IsSuccess)
         {
            IsIpRangeScanEnabled = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("IsIpRangeFilterEnabled");
         if (result.IsSuccess)
         {
            IsIpRangeFilterEnabled = result.Value;
         }

         result = optionsManagerV2.GetOptionValue<bool>("ManualNetworkScanner");
         if (result.IsSuccess)
         {
            // Negated because the option stores the inverse of ManualNetworkScanner. No scan
            // starts here, since isLoading is still true.
            ManualNetworkScanner = !result.Value;
         }

         // From here on, every setter persists and acts on changes again.
         isLoading = false;
      }

      #region NavigationAware
      private bool isProfessional;

      /// <summary>
      /// Returning true lets Prism reuse this instance on every navigation, so state persists and
      /// OnNavigatedTo reloads it from storage.
      /// </summary>
      public bool IsNavigationTarget(NavigationContext navigationContext)
      {
         return true;
      }

      /// <summary>
      /// Reverses what OnNavigatedTo set up: it hides the spacing and button states, detaches
      /// ShowHelp, and then lets both child view models save their options.
      /// </summary>
      public void OnNavigatedFrom(NavigationContext navigationContext)
      {
         eventAggregator.GetEvent<HideRightSpacing>().Publish(false);
         eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleGeneral", false));
         eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSettingsButton", false));
         eventAggregator.GetEvent<RequestHelpEvent>().Unsubscribe(ShowHelp);
         this.SubnetScanControlViewModel.UpdateOptions();
         this.IpRangeScanControlViewModel.UpdateOptions();
      }

      public void OnNavigatedTo(NavigationContext navigationContext)
      {
         eventAggregator.GetEvent<HideRightSpacing>().Publish(true);
         eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleGeneral", true));
         eventAggregator.GetEvent<NavigationButtonStateEvent>().Publish(new ToggleButtonEventArgs("ToggleSettingsButton", true));
         eventAggregator.GetEvent<RequestHelpEvent>().Subscribe(ShowHelp);
         // Help for this page is shown on every entry, not only on request.
         ShowHelp(null);
         // Re-reads every option, so changes stored elsewhere while the page was hidden appear on
         // return.
         LoadOptions();
      }
      #endregion NavigationAware

      /// <summary>
      /// Supplies only the two values the validation rules check. The keys match the property names
      /// given to the rules in CreateValidationRules.
      /// </summary>
      public override IDictionary<string, object> GetPropertySnapshot()
      {
         Dictionary<string, object> snapshot = new Dictionary<string, object>()
         {
            { nameof(IpAddress), IpAddress },
            { nameof(SubnetMask), SubnetMask },
         };

         return snapshot;
      }

      public override IValidationRule CreateValidationRules()
      {
         // The rules are chained in order: IP not zero, IP format, mask not zero, mask format,
         // then an end rule. The returned head starts the chain.
         var ipValidationRule = new IpAddressNotZeroValidationRule(
            nameof(IpAddress), true,
            Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_SubnetScan_IpAddress_ValidationError);
         ipValidationRule
            .RegisterNext(new IpAddressValidationRule(nameof(IpAddress), true,
               Resources.Msg_DorroroSettings_Views_SettingsGeneralSection_SubnetScan_IpAddress_ValidationError))
            .RegisterNext(new IpAddressNotZeroValidationRule(nameof(SubnetMask), true,
               Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidSM))
            .RegisterNext(new SubnetMaskValidationRule(nameof(SubnetMask), true,
               Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidSM))
            .RegisterNext(new EndValidationRule());
         return ipValidationRule;
      }
   }
}
