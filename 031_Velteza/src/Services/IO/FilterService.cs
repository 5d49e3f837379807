using System.Linq;

namespace Velteza.Services.IO
{
    /// <summary>
    /// Builds filters for file dialogs.
    /// </summary>
    public static class FilterService
    {
        /// <summary>
        /// A dialog filter such as "Name (*.ext)|*.ext" for the given extensions (with or without leading "*" or ".").
        /// </summary>
        public static string CreateFilter(string description, params string[] extensions)
        {
            var patterns = (extensions ?? new string[0])
                .Where(e => !string.IsNullOrWhiteSpace(e))
                .Select(e => e.Trim())
                .Select(e => e.StartsWith("*") ? e : "*" + (e.StartsWith(".") ? e : "." + e))
                .ToList();
            if (patterns.Count == 0)
                patterns.Add("*.*");

            var joined = string.Join(";", patterns);
            return $"{description} ({joined})|{joined}";
        }
    }
}
