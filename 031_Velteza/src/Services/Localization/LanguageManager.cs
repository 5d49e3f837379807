using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading;
using Velteza.Common.Interfaces;

namespace Velteza.Services.Localization
{
    /// <summary>
    /// The program's UI language: the languages it ships (English and every culture folder with
    /// satellite resources beside the program), the current one, and the resources translated with it.
    /// </summary>
    public sealed class LanguageManager : ILanguageManager
    {
        private static readonly Lazy<LanguageManager> instance = new Lazy<LanguageManager>(() => new LanguageManager());

        private readonly List<ResourceManager> resourceManagers = new List<ResourceManager>();
        private readonly object resourceLock = new object();
        private CultureInfo currentUICulture;

        private LanguageManager()
        {
            var languages = new ObservableCollection<CultureInfo>(FindLanguages(AppDomain.CurrentDomain.BaseDirectory));
            Languages = new ReadOnlyObservableCollection<CultureInfo>(languages);
            currentUICulture = CultureInfo.CurrentUICulture;
            ListSeparator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        }

        /// <summary>
        /// The one instance of the process.
        /// </summary>
        public static LanguageManager Instance => instance.Value;

        /// <inheritdoc />
        public event EventHandler LanguageChanged;

        /// <inheritdoc />
        public CultureInfo CurrentUICulture
        {
            get => currentUICulture;
            set
            {
                if (value == null || Equals(value, currentUICulture))
                    return;

                currentUICulture = value;
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
                LanguageChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public ReadOnlyObservableCollection<CultureInfo> Languages { get; }

        /// <inheritdoc />
        public string ListSeparator { get; set; }

        /// <inheritdoc />
        public void AddResourceManager(ResourceManager resourceManager)
        {
            if (resourceManager == null)
                return;

            lock (resourceLock)
            {
                if (!resourceManagers.Contains(resourceManager))
                    resourceManagers.Add(resourceManager);
            }
        }

        /// <summary>
        /// The text of <paramref name="key"/> in the UI language from the added resources; null when none has it.
        /// </summary>
        public string GetString(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            ResourceManager[] managers;
            lock (resourceLock)
            {
                managers = resourceManagers.ToArray();
            }

            foreach (var manager in managers)
            {
                try
                {
                    var text = manager.GetString(key, currentUICulture);
                    if (text != null)
                        return text;
                }
                catch (MissingManifestResourceException)
                {
                }
            }

            return null;
        }

        private static IEnumerable<CultureInfo> FindLanguages(string baseDirectory)
        {
            var languages = new List<CultureInfo> { CultureInfo.GetCultureInfo("en") };
            if (string.IsNullOrEmpty(baseDirectory) || !Directory.Exists(baseDirectory))
                return languages;

            foreach (var directory in Directory.GetDirectories(baseDirectory))
            {
                CultureInfo culture;
                try
                {
                    culture = CultureInfo.GetCultureInfo(Path.GetFileName(directory));
                }
                catch (CultureNotFoundException)
                {
                    continue;
                }

                if (culture.Equals(CultureInfo.InvariantCulture) || languages.Any(l => l.TwoLetterISOLanguageName == culture.TwoLetterISOLanguageName))
                    continue;

                if (Directory.GetFiles(directory, "*.resources.dll").Length > 0)
                    languages.Add(culture);
            }

            return languages;
        }
    }
}
