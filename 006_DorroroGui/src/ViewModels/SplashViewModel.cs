/*
 * Feeds the splash screen with the application version, a license summary and a running status
 * line. The constructor fills the version, checks the professional license once, sets an
 * initializing status and then subscribes to SplashStatusEvent so later status strings replace it.
 * The license check runs only when Dorroro.Api.dll exists under the CoreModules folder; it then
 * reads that file's version, requires the ALM service to be installed and running, peeks the
 * license for that version and turns its trial, demo, limited or unlimited state into
 * LicenseString.
 */
using Prism.Events;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Properties;
using Dorroro.Utilities;
using Velteza.Services.Interfaces;
using Velteza.UI.Common.ViewModels;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velteza.UI.Common.Extensions;

namespace Dorroro.Gui.ViewModels
{    
    public class SplashViewModel : ViewModelBase
    {     
        private readonly IAlmService almService;
        /// <summary>
        /// Taken from the Dorroro license manager once, in the constructor.
        /// </summary>
        private readonly ILicenseManager professionalLicenseManager;

        private string statusMessage;
        private string version;
        private string licenseString;
        private bool isProfessional;

        public SplashViewModel(IEventAggregator eventAggregator, IDorroroLicenseManager dorroroLicenseManager, IAlmService almService)
        {
            this.almService = almService;           
            var version = Velteza.Common.ApplicationInfo.Version;
            this.Version = version.GetSplashScreenVersion();
            professionalLicenseManager = dorroroLicenseManager.DorroroProfessionalLicenseManager;
            // Called once; the license summary is not refreshed afterwards.
            UpdateDorroroProfessionalLicenseInfo();            
            // The initial status goes through StatusReceived so it gets the same trailing dots as
            // later messages.
            StatusReceived(Resources.Msg_DorroroGui_Splash_InitializingDorroroCore);                      
            eventAggregator.GetEvent<SplashStatusEvent>().Subscribe(StatusReceived);                
        }

        private void UpdateDorroroProfessionalLicenseInfo()
        {
            var dorroroApi = Path.Combine(DorroroPath.DorroroAppPath, "CoreModules", "Dorroro.Api.dll");
            // Without the API file, IsProfessional is false and LicenseString stays unset.
            if (!File.Exists(dorroroApi))
            {
                IsProfessional = false;
                return;
            }

            IsProfessional = true;
            // The file's version string becomes the version the license is checked against.
            var fileVersion = FileVersionInfo.GetVersionInfo(dorroroApi).FileVersion;
            var professionalVersion = new Velteza.Common.ApplicationVersion(new Version(fileVersion));

            // No license lookup is attempted when ALM is missing or not running; both cases show
            // the no-license text.
            if (!almService.IsAlmInstalled() || !almService.IsServiceRunning(100))
            {
                LicenseString = Resources.Msg_DorroroGui_Splash_NoLicenseFound;
                return;
            }

            // The result only decides whether a license was found; its kind and remaining days are
            // then read from the manager's properties.
            var result = professionalLicenseManager.PeekLicense(professionalVersion);
            if (result.IsFailure)
            {
                LicenseString = Resources.Msg_DorroroGui_Splash_NoLicenseFound;
                return;
            }

            var licenseInfo = string.Empty;
            // Zero or negative remaining days selects the expired text: 0 gives the expired trial
            // text, while 5 is formatted into the trial text.
            int remainingDays = professionalLicenseManager.RemainingDays;
            if (professionalLicenseManager.IsTrial)
            {
                licenseInfo = remainingDays <= 0 ? Resources.Msg_DorroroGui_Splash_TrialLicense_Expired : string.Format(Resources.Msg_DorroroGui_Splash_TrialLicense, remainingDays);
            }
            else if (professionalLicenseManager.IsDemo)
            {
                licenseInfo = remainingDays <= 0 ? Resources.Msg_DorroroGui_Splash_DemoLicense_Expired : string.Format(Resources.Msg_DorroroGui_Splash_DemoLicense, remainingDays);
            }
            else if (professionalLicenseManager.IsLimited)
            {
                licenseInfo = remainingDays <= 0 ? Resources.Msg_DorroroGui_Splash_RentalLicense_Expired : string.Format(Resources.Msg_DorroroGui_Splash_RentalLicense, remainingDays);
            }
            else
            {
                licenseInfo = Resources.Msg_DorroroGui_Splash_UnlimitedLicense;
            }

            // The final text depends on IsLimited alone: when it is false, the unlimited text is
            // shown even if a trial or demo text was built above.
            LicenseString = professionalLicenseManager.IsLimited ? licenseInfo : Resources.Msg_DorroroGui_Splash_UnlimitedLicense;
        }

        public string Version
        {
            get { return version; }
            set
            {
                version = value;
                OnPropertyChanged(nameof(Version));
            }
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public string LicenseString
        {
            get { return licenseString; }
            set
            {
                licenseString = value;
                OnPropertyChanged(nameof(LicenseString));
            }
        }

        public bool IsProfessional
        {
            get
            {
                return isProfessional;
            }
            set
            {
                isProfessional = value;
                OnPropertyChanged(nameof(IsProfessional));
            }
        }

        /// <summary>
        /// Sets the status message from the information passed by the Prism event aggregator.
        /// </summary>
        /// <param name="status">String passed by the <see cref="SplashStatusEvent"/>.</param>
        private void StatusReceived(string status)
        {
            // Every status is shown with three dots appended, so "Loading" becomes "Loading...".
            StatusMessage = status + "...";
        }
    }
}
