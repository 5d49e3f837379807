using System;
using System.Collections.Generic;
using System.Reflection;
using Dorroro.Gsdml.Interfaces;
using Dorroro.Utilities;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// Module description read from a device description file. Equality compares every public
    /// property but MfDeviceAdonData by reflection, while the hash uses only five string
    /// properties.
    /// </summary>
    public class GsdmlModule : IGsdmlModule, IEquatable<GsdmlModule>
    {
        public uint Api { get; set; }
        public string ModuleIdentNumber { get; set; }
        public string CategoryId { get; set; }
        public string SubCategoryId { get; set; }
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set; }
        public bool IsInterfaceModule { get; set; }
        public string Name { get; set; }
        public string InfoText { get; set; }
        public string OrderNumber { get; set; }
        public string SoftwareRelease { get; set; }

        public HashSet<int> PhysicalSlots { get; set; }
        public HashSet<int> PhysicalSubSlots { get; set; }
        public ushort MaxApplicationInputLength { get; set; }
        public ushort MaxApplicationOutputLength { get; set; }
        public bool ApplicationLengthIncludesIOxS { get; set; }
        public uint NumberOfSubmodules { get; set; }
        public string ModuleImage { get; set; }
        public bool IsGSDMLAvailable {get;set;}
        public bool IsFailSafe { get; set; }
        /// <summary>
        /// Submodue description of a module.
        /// Needed to determine the data length of a module if it is configured in a slot.
        /// </summary>
        public List<SubmoduleGsdml> Submodules { get; set; }
        public List<SubslotItem> Subslots { get; set; }

        /// <summary>
        /// Information about virtual submodules which are connected with the module.
        /// </summary>
        public List<VirtualSubmoduleItems> VirtualSubmoduleItems { get; set; }

        #region Unused attributes

        public string NameId { get; set; }
        
        public string Id { get; set; }
        
        public HashSet<int> AllowedInSlots { get; set; }
        public HashSet<int> FixedInSlots { get; set; }

        public MultiFieldbus MfDeviceAdonData { get; set; }

        /// <summary>
        /// Collections start empty so callers can add to them without null checks. NameId and
        /// CategoryId start as empty strings.
        /// </summary>
        public GsdmlModule()
        {
            NameId = string.Empty;
            AllowedInSlots = new HashSet<int>();
            FixedInSlots = new HashSet<int>();
            PhysicalSlots = new HashSet<int>();
            PhysicalSubSlots = new HashSet<int>();
            // Each module gets its own MultiFieldbus, which already holds one EthernetIP and one
            // ModbusTCP entry.
            MfDeviceAdonData = new MultiFieldbus();
            Submodules = new List<SubmoduleGsdml>();
            Subslots = new List<SubslotItem>();
            VirtualSubmoduleItems = new List<VirtualSubmoduleItems>();
            CategoryId = string.Empty;
        }

        #endregion

        #region Equals

        /// <summary>
        /// A null argument and any object that is not a GsdmlModule both yield false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return base.Equals(obj);
            }

            var equals = obj as GsdmlModule;
            if (equals == null)
            {
                return false;
            }

            return Equals(equals);
        }

        public bool Equals(GsdmlModule other)
        {
            // Each module holds its own default MfDeviceAdonData, which nothing sets for a module.
            return PublicInstancePropertiesEqual(this, other, nameof(MfDeviceAdonData));
        }

        /// <summary>
        /// Combines five string properties with the factor 37, treating null as empty. Modules
        /// equal by all properties therefore hash alike. Overflow wraps silently in the default
        /// unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 27;
            hash = (37 * hash) + (CategoryId ?? string.Empty).GetHashCode();
            hash = (37 * hash) + (InfoText ?? string.Empty).GetHashCode();
            hash = (37 * hash) + (ModuleIdentNumber ?? string.Empty).GetHashCode();
            hash = (37 * hash) + (Name ?? string.Empty).GetHashCode();
            hash = (37 * hash) + (OrderNumber ?? string.Empty).GetHashCode();

            return hash;
        }

        /// <summary>
        /// Compares the values of all public properties of two objects.
        /// </summary>
        /// <typeparam name="T">The type of the objects which should be compared.</typeparam>
        /// <param name="self">First object which should be compared.</param>
        /// <param name="to">Second object which should be compared with the first one.</param>
        /// <param name="ignore">Names of properties which should not be compared. </param>
        /// <returns>True if the values of all public properties are the same otherwise false is returned.</returns>
        private static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
        {
            // Only when both are non-null is each public instance property read from both objects
            // and compared.
            if (self != null && to != null)
            {
                var type = typeof(T);
                var ignoreList = new List<string>(ignore);
                var selfPropertyValues = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (var pi in selfPropertyValues)
                {
                    if (!ignoreList.Contains(pi.Name))
                    {
                        var selfValue = type.GetProperty(pi.Name).GetValue(self, null);
                        var toValue = type.GetProperty(pi.Name).GetValue(to, null);

                        // The reference check lets two nulls, or one shared instance, match
                        // without calling Equals. Boxed value types never share a reference, so
                        // they always fall through to Equals.
                        if (selfValue != toValue)
                        {
                            // A null value on the first object against a non-null value on the
                            // second counts as a mismatch.
                            if ((selfValue == null) || (!selfValue.Equals(toValue) && !Dorroro.Utilities.Extensions.CollectionExtensions.CollectionsEqual(selfValue, toValue)))
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }

            // With either argument null, only two nulls compare equal.
            return self == to;
        }

        #endregion
    }
}
