using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Velteza.CAx.Service.Domain.CAEX;

namespace Velteza.CAx.Service.Extensions
{
    /// <summary>
    /// Queries on CAEX elements by role class, attribute and link.
    /// </summary>
    public static class CAEXExtensions
    {
        /// <summary>
        /// True if one of the element's role class paths is <paramref name="role"/> or ends with "/role".
        /// </summary>
        public static bool HasRole(this InternalElementType element, string role)
        {
            return element.RoleClassPaths.Any(p => IsPathOf(p, role));
        }

        /// <summary>
        /// The direct child elements of <paramref name="role"/>, in file order.
        /// </summary>
        public static IEnumerable<InternalElementType> GetDescendantsOfRole(this InternalElementType element, string role)
        {
            return element.InternalElement.Where(e => e.HasRole(role));
        }

        /// <summary>
        /// Every element of <paramref name="role"/> below the element at any depth, in document order;
        /// the element itself first when <paramref name="includeSelf"/> is set and it has the role.
        /// </summary>
        public static IEnumerable<InternalElementType> GetAllDescendantsOfRole(this InternalElementType element, string role, bool includeSelf = false)
        {
            if (includeSelf && element.HasRole(role))
                yield return element;

            foreach (var child in element.InternalElement)
            {
                foreach (var descendant in child.GetAllDescendantsOfRole(role, true))
                    yield return descendant;
            }
        }

        /// <summary>
        /// The element's external interfaces whose class path is <paramref name="role"/> or ends with "/role".
        /// </summary>
        public static IEnumerable<InterfaceClassType> GetExternalInterfacesOfRole(this InternalElementType element, string role)
        {
            return element.ExternalInterface.Where(i => IsPathOf(i.RefBaseClassPath, role));
        }

        /// <summary>
        /// The links of the element and of all elements below it.
        /// </summary>
        public static IEnumerable<SystemUnitClassTypeInternalLink> GetAllLinks(this InternalElementType element)
        {
            return element.InternalLink.Concat(element.InternalElement.SelectMany(GetAllLinks));
        }

        /// <summary>
        /// The value of the attribute <paramref name="name"/> converted to <typeparamref name="T"/>
        /// (invariant culture); <paramref name="defaultValue"/> if it is missing, empty or not convertible.
        /// </summary>
        public static T GetAttributeOrDefault<T>(this CAEXObject caexObject, string name, T defaultValue)
        {
            var value = caexObject.Attribute.FirstOrDefault(a => a.Name == name)?.Value;
            if (string.IsNullOrEmpty(value))
                return defaultValue;

            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, value);
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e.InnerException is FormatException || e.InnerException is OverflowException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The element ID of side A ("ID:Interface").
        /// </summary>
        public static string RefPartnerSideAId(this SystemUnitClassTypeInternalLink link) => IdOf(link.RefPartnerSideA);

        /// <summary>
        /// The interface name of side A ("ID:Interface").
        /// </summary>
        public static string RefPartnerSideAType(this SystemUnitClassTypeInternalLink link) => InterfaceOf(link.RefPartnerSideA);

        /// <summary>
        /// The element ID of side B ("ID:Interface").
        /// </summary>
        public static string RefPartnerSideBId(this SystemUnitClassTypeInternalLink link) => IdOf(link.RefPartnerSideB);

        /// <summary>
        /// The interface name of side B ("ID:Interface").
        /// </summary>
        public static string RefPartnerSideBType(this SystemUnitClassTypeInternalLink link) => InterfaceOf(link.RefPartnerSideB);

        private static bool IsPathOf(string path, string role)
        {
            return !string.IsNullOrEmpty(path) && (path == role || path.EndsWith("/" + role, StringComparison.Ordinal));
        }

        private static string IdOf(string reference)
        {
            var separator = reference.IndexOf(':');
            return separator < 0 ? reference : reference.Substring(0, separator);
        }

        private static string InterfaceOf(string reference)
        {
            var separator = reference.IndexOf(':');
            return separator < 0 ? string.Empty : reference.Substring(separator + 1);
        }
    }
}
