namespace Dorroro.Gui.Common.LanguageManagement
{
    /// <summary>
    /// The product's access to the program's one UI language,
    /// <see cref="Velteza.Services.Localization.LanguageManager"/>.
    /// </summary>
    public static class LanguageManager
    {
        /// <summary>
        /// The process-wide language manager.
        /// </summary>
        public static Velteza.Services.Localization.LanguageManager Instance => Velteza.Services.Localization.LanguageManager.Instance;
    }
}
