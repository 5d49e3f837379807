namespace Dorroro.Utilities.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// The IsOrderNumberEqualTo method is to have a consistent method of comparing order numbers.
        /// Currently, the conform mechanism replaces space with empty and the case is a insensitive comparison
        /// </summary>
        public static bool IsOrderNumberEqualTo(this string on1, string on2)
        {
            // Null or empty never matches, and this check keeps ConformOrderNumber off null;
            // all-space values still match each other.
            return string.IsNullOrEmpty(on1) == false
                && string.IsNullOrEmpty(on2) == false
                && string.Equals(on1.ConformOrderNumber(), on2.ConformOrderNumber(), System.StringComparison.InvariantCultureIgnoreCase);
        }

        private static string ConformOrderNumber(this string on)
        {
            // Removes only spaces: "ab 12" becomes "AB12".
            return on.Replace(" ", "").ToUpperInvariant();
        }
    }
}
