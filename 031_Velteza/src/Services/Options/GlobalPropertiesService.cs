using System.Collections;

namespace Velteza.Services.Options
{
    /// <summary>
    /// Process-wide named properties that the program sets at start (culture, options name, assembly name).
    /// </summary>
    public sealed class GlobalPropertiesService
    {
        private static readonly GlobalPropertiesService instance = new GlobalPropertiesService();

        private GlobalPropertiesService()
        {
            Properties = Hashtable.Synchronized(new Hashtable());
        }

        /// <summary>
        /// The one instance of the process.
        /// </summary>
        public static GlobalPropertiesService Instance => instance;

        /// <summary>
        /// The properties by name; a name that was never set reads as null.
        /// </summary>
        public Hashtable Properties { get; }

        /// <summary>
        /// The text of a property, or <paramref name="defaultValue"/> when it is not set.
        /// </summary>
        public string GetStringValueOrDefault(string key, string defaultValue = null)
        {
            var value = key == null ? null : Properties[key];
            return value?.ToString() ?? defaultValue;
        }
    }
}
