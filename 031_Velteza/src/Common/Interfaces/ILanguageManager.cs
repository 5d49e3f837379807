using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Resources;

namespace Velteza.Common.Interfaces
{
    /// <summary>
    /// The program's UI language and the resources that are translated with it.
    /// </summary>
    public interface ILanguageManager
    {
        /// <summary>
        /// Raised after <see cref="CurrentUICulture"/> changed.
        /// </summary>
        event EventHandler LanguageChanged;

        /// <summary>
        /// The UI language.
        /// </summary>
        CultureInfo CurrentUICulture { get; set; }

        /// <summary>
        /// The languages the program can show.
        /// </summary>
        ReadOnlyObservableCollection<CultureInfo> Languages { get; }

        /// <summary>
        /// List separator used for exported lists.
        /// </summary>
        string ListSeparator { get; set; }

        /// <summary>
        /// Adds resources that follow the UI language.
        /// </summary>
        void AddResourceManager(ResourceManager resourceManager);
    }
}
