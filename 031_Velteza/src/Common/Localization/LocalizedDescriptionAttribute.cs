using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Velteza.Common.Localization
{
    /// <summary>
    /// A description read from a resource class by key in the current UI culture; without a resource class the key is the text.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// A description whose text is <paramref name="key"/> itself.
        /// </summary>
        public LocalizedDescriptionAttribute(string key)
            : this(key, null)
        {
        }

        /// <summary>
        /// A description read by <paramref name="key"/> from the resource class <paramref name="resourceType"/>.
        /// </summary>
        public LocalizedDescriptionAttribute(string key, Type resourceType)
        {
            Key = key;
            ResourceType = resourceType;
        }

        /// <summary>
        /// The resource key, or the text when there is no resource class.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// The resource class (with a static ResourceManager property), or null.
        /// </summary>
        public Type ResourceType { get; }

        /// <inheritdoc />
        public override string Description => GetDescription(CultureInfo.CurrentUICulture);

        /// <summary>
        /// The text in <paramref name="culture"/>; the key when the resource has no such entry.
        /// </summary>
        public string GetDescription(CultureInfo culture)
        {
            var resourceManager = GetResourceManager(ResourceType);
            if (resourceManager == null || string.IsNullOrEmpty(Key))
                return Key;

            try
            {
                return resourceManager.GetString(Key, culture ?? CultureInfo.CurrentUICulture) ?? Key;
            }
            catch (MissingManifestResourceException)
            {
                return Key;
            }
        }

        private static ResourceManager GetResourceManager(Type resourceType)
        {
            var property = resourceType?.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return property?.GetValue(null, null) as ResourceManager;
        }
    }
}
