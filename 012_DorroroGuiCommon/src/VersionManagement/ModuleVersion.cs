/*
 * Holds one module's name, version, release date and license information for display, and every
 * setter raises a change notification. The constructor also derives two display strings from the
 * release date: a day, month and year text separated by dots, and the four-digit year.
 */
using Velteza.Common.ViewModels;
using Velteza.Services.Licensing;
using Velteza.UI.Common.Localization;
using System;

namespace Dorroro.Gui.Common.VersionManagement
{
    public class ModuleVersion : ViewModelBase
    {
        private TranslationData name;
        private string version;
        private DateTime releaseDate;
        private string date;
        private string year;
        private LicenseInfo licenseInfo;

        public ModuleVersion(TranslationData name, string version, DateTime releaseDate, LicenseInfo licenseInfo)
        {
            Name = name;
            Version = version;
            ReleaseDate = releaseDate;
            LicenseInfo = licenseInfo;

            // Date and Year are computed only here, so assigning ReleaseDate later leaves them
            // showing the old date until they are set as well. The pattern gives a two-digit day
            // and month and a four-digit year.
            Date = ReleaseDate.ToString("dd.MM.yyyy");
            Year = ReleaseDate.ToString("yyyy");
        }

        public TranslationData Name
        {
            get => name;
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public DateTime ReleaseDate
        {
            get => releaseDate;
            set
            {
                releaseDate = value;
                OnPropertyChanged("ReleaseDate");
            }
        }

        public LicenseInfo LicenseInfo
        {
            get => licenseInfo;
            set
            {
                licenseInfo = value;
                OnPropertyChanged("LicenseInfo");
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

        public string Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public string Year
        {
            get => year;
            set
            {
                year = value;
                OnPropertyChanged("Year");
            }
        }
    }
}
