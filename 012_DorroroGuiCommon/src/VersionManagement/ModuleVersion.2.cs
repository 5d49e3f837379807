/*
 * Bindable description of a software module: a translated name, version text, release date and
 * license information, each setter raising PropertyChanged. The constructor also derives Date in
 * "dd.MM.yyyy" form and Year in "yyyy" form from the release date for display.
 */
using Dorroro.Gui.Common.Properties;
using Velteza.Services.Licensing;
using Velteza.Services.Localization;
using Velteza.UI.Common.ViewModels;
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
         this.ReleaseDate = releaseDate;
         this.LicenseInfo = licenseInfo;
         // Derived from ReleaseDate only here. Setting ReleaseDate later leaves Date and Year
         // unchanged, so code that changes the date must set both itself.
         this.Date = ReleaseDate.ToString("dd.MM.yyyy");
         this.Year = ReleaseDate.ToString("yyyy");
      }

      public TranslationData Name
      {
         get
         {
            return this.name;
         }
         set
         {
            this.name = value;
            this.OnPropertyChanged("Name");
         }
      }

      public DateTime ReleaseDate
      {
         get
         {
            return this.releaseDate;
         }
         set
         {
            this.releaseDate = value;
            this.OnPropertyChanged("ReleaseDate");
         }
      }

      public LicenseInfo LicenseInfo
      {
         get
         {
            return this.licenseInfo;
         }
         set
         {
            this.licenseInfo = value;
            this.OnPropertyChanged("LicenseInfo");
         }
      }

      public string Version
      {
         get
         {
            return this.version;
         }
         set
         {
            this.version = value;
            this.OnPropertyChanged("Version");
         }
      }

      public string Date
      {
         get
         {
            return this.date;
         }
         set
         {
            this.date = value;
            this.OnPropertyChanged("Date");
         }
      }


      public string Year
      {
         get
         {
            return this.year;
         }
         set
         {
            this.year = value;
            this.OnPropertyChanged("Year");
         }
      }
   }
}
