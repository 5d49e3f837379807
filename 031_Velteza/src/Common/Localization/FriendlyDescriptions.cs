namespace Velteza.Common.Localization
{
    /// <summary>
    /// Shared display texts for values that have no text of their own.
    /// </summary>
    public static class FriendlyDescriptions
    {
        /// <summary>
        /// Text for "no value".
        /// </summary>
        public const string None = "-";
    }
}
