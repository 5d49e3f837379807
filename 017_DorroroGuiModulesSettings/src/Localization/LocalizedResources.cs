using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Services.Localization;

namespace Dorroro.Gui.Modules.Settings.Localization
{
    /// <summary>
    /// The settings views' texts by key, as their XAML binds them (Path=[Key]): read from this
    /// module's resources in the language manager's current language; a key the resources do not
    /// hold shows as itself.
    /// </summary>
    public class LocalizedResources
    {
        public static LocalizedResources Default { get; } = new LocalizedResources();

        public string this[string key]
        {
            get { return Resources.ResourceManager.GetString(key, LanguageManager.Instance.CurrentUICulture) ?? key; }
        }
    }
}
