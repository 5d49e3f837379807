/*
 * Holds one module's terms-and-conditions display text and acceptance state for a bound view.
 * Every setter stores its value and raises a change notification. IsLicenseAccepted also reports
 * each change through the callback given to the constructor, and saving goes through the optional
 * save callback. AlreadyAccepted keeps the acceptance state from construction, and this class
 * never changes it afterwards.
 */
using Velteza.Common.Extensions;
using Velteza.UI.Common.ViewModels;
using Velteza.UI.Common.Localization;
using PgResources = Dorroro.Gui.Common.Properties.Resources;

namespace Dorroro.Gui.Common.TermsAndConditionsManagement
{
    public class ModuleTermsAndConditions : ViewModelBase
    {
        private TranslationData name;
        private TranslationData additionalInfo;

        private TranslationData licenseText;
        private string version;
        private TranslationData alreadyAcceptedText;
        private bool isLicenseAccepted;
        /// <summary>
        /// Required, because the IsLicenseAccepted setter calls it without a null check; a null
        /// callback throws on the first assignment.
        /// </summary>
        private readonly System.Action<bool> licenseAcceptanceChanged;
        private readonly System.Action<bool> saveTermsAndConditions;
        private System.Windows.Documents.FlowDocument termsDocument;
        private bool alreadyAccepted;
        private string uriPath;

        public ModuleTermsAndConditions(TranslationData name, TranslationData additionalInfo, TranslationData licenseText,
                                        TranslationData alreadyAcceptedText, Velteza.Common.ApplicationVersion version, 
                                        bool isLicenseAccepted, System.Action<bool> licenseAcceptanceChanged, System.Action<bool> saveTermsAndConditions = null)
        {
            AlreadyAcceptedText = alreadyAcceptedText;
            // Writes the field rather than the property, so the acceptance callback is not invoked
            // while the object is being built.
            this.isLicenseAccepted = isLicenseAccepted;
            this.licenseAcceptanceChanged = licenseAcceptanceChanged;
            this.saveTermsAndConditions = saveTermsAndConditions;
            AlreadyAccepted = isLicenseAccepted;

            Name = name;
            // The version is turned into text once here; later changes go through the Version
            // setter.
            Version = version.GetLegacyAboutDialogVersion();
            AdditionalInfo = additionalInfo;
            LicenseText = licenseText;
        }

        public TranslationData Name
        {
            get => name;
            set
            {
                name = value;
                // Notification names are string literals, so renaming any property here also means
                // changing its string, or bound views stop updating.
                OnPropertyChanged("Name");
            }
        }

        public TranslationData AdditionalInfo
        {
            get => additionalInfo;
            set
            {
                additionalInfo = value;
                OnPropertyChanged("AdditionalInfo");
            }
        }

        public string Version
        {
            get => version;
            set
            {
                version = value;
                OnPropertyChanged("Version");
            }
        }

        public bool IsLicenseAccepted
        {
            get => isLicenseAccepted;
            set
            {
                // The field is set before the callback runs, so a callback that reads
                // IsLicenseAccepted sees the new value. A notification is raised even when the
                // value is unchanged.
                isLicenseAccepted = value;
                licenseAcceptanceChanged(isLicenseAccepted);
                OnPropertyChanged("IsLicenseAccepted");
            }
        }
        
        /// <summary>
        /// Fixed at the initial acceptance state; later assignments to IsLicenseAccepted do not
        /// update it.
        /// </summary>
        public bool AlreadyAccepted
        {
            get => alreadyAccepted;
            private set
            {
                alreadyAccepted = value;
                OnPropertyChanged("AlreadyAccepted");
            }
        }

        public TranslationData LicenseText
        {
            get => licenseText;
            set
            {
                licenseText = value;
                OnPropertyChanged("LicenseText");
            }
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it; the same holds
        /// for UriPath.
        /// </summary>
        public System.Windows.Documents.FlowDocument TermsDocument
        {
            get => termsDocument;
            set
            {
                termsDocument = value;
                OnPropertyChanged("TermsDocument");
            }
        }

        public string UriPath
        {
            get => uriPath;
            set
            {
                uriPath = value;
                OnPropertyChanged("UriPath");
            }
        }

        public TranslationData AlreadyAcceptedText
        {
            get => alreadyAcceptedText;
            set
            {
                alreadyAcceptedText = value;
                OnPropertyChanged("AlreadyAcceptedText");
            }
        }

        /// <summary>
        /// Passes the current acceptance to the owner's save callback, if it gave one. This class stores nothing
        /// itself.
        /// </summary>
        public void SaveTermsAndConditions()
        {
            saveTermsAndConditions?.Invoke(IsLicenseAccepted);
        }
    }
}
