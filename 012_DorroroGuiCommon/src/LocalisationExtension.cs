using System;
using System.Windows.Markup;
using Velteza.Services.Localization;

namespace Dorroro.Gui.Common
{
    /// <summary>
    /// XAML lookup of a localized text by key, as {gui:Localisation Key}, from the resources added to
    /// the language manager; a key no resource holds shows as itself.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class LocalisationExtension : MarkupExtension
    {
        public LocalisationExtension()
        {
        }

        public LocalisationExtension(string key)
        {
            Key = key;
        }

        [ConstructorArgument("key")]
        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return LanguageManager.Instance.GetString(Key) ?? Key;
        }
    }
}
