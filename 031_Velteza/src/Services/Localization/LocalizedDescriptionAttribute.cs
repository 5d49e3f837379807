using System;

namespace Velteza.Services.Localization
{
    /// <summary>
    /// A description read from a resource class by key in the current UI culture.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizedDescriptionAttribute : Velteza.Common.Localization.LocalizedDescriptionAttribute
    {
        /// <summary>
        /// A description whose text is <paramref name="key"/> itself.
        /// </summary>
        public LocalizedDescriptionAttribute(string key)
            : base(key)
        {
        }

        /// <summary>
        /// A description read by <paramref name="key"/> from the resource class <paramref name="resourceType"/>.
        /// </summary>
        public LocalizedDescriptionAttribute(string key, Type resourceType)
            : base(key, resourceType)
        {
        }
    }
}
