/*
 * Describes one GSDML module: identity strings, category names, slot sets, and lists of
 * submodules, subslots and virtual submodule items. The IGsdmlModule members expose those lists as
 * new lists of interface types and expose ModuleIdentNumber as a uint converted from the stored
 * hex string. The Add...Range methods take interface items back in, keeping only concrete
 * instances not already present. Equality compares every public instance property through
 * reflection, and the hash mixes five of the string properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Common.Extensions;

namespace Dorroro.Domain.Gsdml
{
    [Serializable]
    public class GsdmlModule : IGsdmlModule, IEquatable<GsdmlModule>
    {
        #region Constructor
        public GsdmlModule() : base()
        {
            // These non-null defaults matter because GetHashCode calls GetHashCode on CategoryId
            // and ModuleIdentNumber without a null guard; setting either to null makes hashing
            // throw.
            NameId = string.Empty;
            Id = string.Empty;
            ModuleIdentNumber = string.Empty;

            AllowedInSlots = new HashSet<int>();
            FixedInSlots = new HashSet<int>();
            PhysicalSlots = new HashSet<int>();
            PhysicalSubSlots = new HashSet<int>();
            Submodules = new List<GsdmlSubmodule>();
            Subslots = new List<SubslotItem>();
            VirtualSubmoduleItems = new List<VirtualSubmoduleItems>();
            CategoryId = "";
        }
        #endregion

        #region Properties
        /// <summary>
        /// ApplicationProcess(s) (at least one API betweeen 0..0xFFFFFFFE)
        /// </summary>
        public uint Api { get; set; }

        /// <summary>
        /// UInt32 Object ModuleIdentNumber within the GSD Element DeviceModuleItem
        /// uint as hex string
        /// </summary>
        public string ModuleIdentNumber { get; set; }

        public string CategoryId { get; set; }

        public string SubCategoryId {get; set;}

        /// <summary>
        /// To get the fancy view with nesting: category and subcategory
        /// </summary>
        public string CategoryName { get; set; }
        public string SubCategoryName { get; set;}


        /// <summary>
        /// Check if module is an interface module
        /// </summary>
        public bool IsInterfaceModule { get; set; }

        public string Name { get; set; }
        public string InfoText { get; set; }

        /// <summary>
        /// Bestellnummer
        /// </summary>
        public string OrderNumber { get; set; }
        public string SoftwareRelease { get; set; }
        public HashSet<int> PhysicalSlots { get; set; }

        public HashSet<int> PhysicalSubSlots { get; set; }

        /// <summary>
        /// Gets or sets the maximum amount of bytes a Gsdml can have as input
        /// </summary>
        /// <value>An ushort</value>
        public ushort MaxApplicationInputLength { get; set; }
        /// <summary>
        /// Gets or sets the maximum amount of bytes a Gsdml can have as output
        /// </summary>
        /// <value>An ushort</value>
        public ushort MaxApplicationOutputLength { get; set; }
        public bool ApplicationLengthIncludesIOxS { get; set; }
        public uint NumberOfSubmodules { get; set; }
        public string ModuleImage { get; set; }
        public bool IsGSDMLAvailable { get; set; }
        public bool IsFailSafe { get; set; }

        public IList<GsdmlSubmodule> Submodules { get; set; }
        public IList<SubslotItem> Subslots { get; set; }
        public IList<VirtualSubmoduleItems> VirtualSubmoduleItems { get; set; }
        /// <summary>
        /// Item Identifier from xml TextId of Moduleneutral
        /// </summary>
        public string NameId { get; set; }
        public string Id { get; set; }
        #endregion

        #region IModule Members
        IList<IGsdmlVirtualSubmoduleItems> IGsdmlModule.VirtualSubmoduleItems
        {
            // Each call builds a new list, so adding to the result leaves the module unchanged;
            // the Add...Range methods are the way to add items through the interface.
            get { return VirtualSubmoduleItems.Cast<IGsdmlVirtualSubmoduleItems>().ToList(); }
        }
        IList<IGsdmlSubmodule> IGsdmlModule.Submodules
        {
            get { return Submodules.Cast<IGsdmlSubmodule>().ToList(); }
        }
        IList<IGsdmlSubslotItem> IGsdmlModule.Subslots
        {
            get { return Subslots.Cast<IGsdmlSubslotItem>().ToList(); }
        }

        /// <summary>
        /// Alias for IsGSDMLAvailable; both are public properties, so Equals compares this flag
        /// twice.
        /// </summary>
        public bool IsGsdmlAvailable
        {
            get
            {
                return IsGSDMLAvailable;
            }
            set
            {
                IsGSDMLAvailable = value;
            }
        }

        /// <summary>
        /// The interface exposes a number while the module stores the hex string; the extension
        /// methods convert in both directions on every access.
        /// </summary>
        uint IGsdmlModule.ModuleIdentNumber
        {
            get {
                return ModuleIdentNumber.ConvertHexToUInt();
            }
            set { ModuleIdentNumber = value.ConvertToHex8(true); }
        }

        /// <summary>
        /// Items that are not GsdmlSubmodule, including null, are skipped, as are items Submodules
        /// already contains by element equality, so a duplicate within the input is added only
        /// once.
        /// </summary>
        public void AddSubmodulesRange(IList<IGsdmlSubmodule> submodules)
        {
            foreach (var submodule in submodules)
            {
                var gSubmodule = submodule as GsdmlSubmodule;
                if(gSubmodule != null && !Submodules.Contains(gSubmodule))
                    Submodules.Add(gSubmodule);
            }
        }

        /// <summary>
        /// Same filtering as AddSubmodulesRange, applied to SubslotItem instances and the Subslots
        /// list.
        /// </summary>
        public void AddSubslotRange(IList<IGsdmlSubslotItem> subslots)
        {
            foreach (var subslot in subslots)
            {
                var gSubslot = subslot as SubslotItem;
                if(gSubslot != null && !Subslots.Contains(gSubslot))
                    Subslots.Add(gSubslot);
            }
        }

        /// <summary>
        /// Same filtering as AddSubmodulesRange, applied to VirtualSubmoduleItems instances and the
        /// VirtualSubmoduleItems list.
        /// </summary>
        public void AddVirtualSubmoduleItemsRange(IList<IGsdmlVirtualSubmoduleItems> virtualSubmoduleItems)
        {
            foreach (var virtualSubmod in virtualSubmoduleItems)
            {
                var gVirtual = virtualSubmod as VirtualSubmoduleItems;
                if (gVirtual != null && !VirtualSubmoduleItems.Contains(gVirtual))
                    VirtualSubmoduleItems.Add(gVirtual);
            }
        }
        public HashSet<int> AllowedInSlots { get; set; }
        public HashSet<int> FixedInSlots { get; set; }
        #endregion

        #region IEquatable<Module>
        
        /// <summary>
        /// A null argument returns base.Equals(null), which is false for an existing instance; an
        /// object of any other type is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null) return base.Equals(obj);
            if (!(obj is GsdmlModule)) return false;
            else return Equals(obj as GsdmlModule);
        }

        /// <summary>
        /// Compares property values by reference or by Equals. Collection properties, such as the
        /// slot sets and lists, are compared by their contents.
        /// </summary>
        public bool Equals(GsdmlModule other)
        {
            return PublicInstancePropertiesEqual(this, other);
        }

        /// <summary>
        /// Combines CategoryId, InfoText, ModuleIdentNumber, Name and OrderNumber with seed 27 and
        /// multiplier 37. Modules equal by Equals share these strings and therefore the hash;
        /// collections and other properties do not affect it.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 27;
            hash = (37 * hash) + CategoryId.GetHashCode();
            hash = (37 * hash) + (InfoText ?? string.Empty).GetHashCode();
            hash = (37 * hash) + ModuleIdentNumber.GetHashCode();
            hash = (37 * hash) + (Name ?? string.Empty).GetHashCode();
            hash = (37 * hash) + (OrderNumber ?? string.Empty).GetHashCode();
            return hash;
        }

        /// <summary>
        /// Walks the public instance properties of T; explicit interface members are not public and
        /// are not visited. The first property whose values differ returns false. If either
        /// argument is null, only two nulls compare equal.
        /// </summary>
        private static bool PublicInstancePropertiesEqual<T>(T self, T to, params string[] ignore) where T : class
        {
            if (self != null && to != null)
            {

                Type type = typeof(T);
                // The ignore list is empty for the call from Equals, so every public property
                // takes part.
                List<string> ignoreList = new List<string>(ignore);
                foreach (System.Reflection.PropertyInfo pi in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                {
                    if (!ignoreList.Contains(pi.Name))
                    {
                        object selfValue = type.GetProperty(pi.Name).GetValue(self, null);
                        object toValue = type.GetProperty(pi.Name).GetValue(to, null);

                        // The reference test lets two nulls or a shared instance pass. Boxed value
                        // types are always different references and fall through to Equals: Api 5
                        // against 5 matches, while 5 against 6 goes on to CollectionsEqual. A null
                        // on only the self side fails.
                        if (selfValue != toValue && (selfValue == null || (!selfValue.Equals(toValue) && !Dorroro.Utilities.Extensions.CollectionExtensions.CollectionsEqual(selfValue, toValue))))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return self == to;
        }
        #endregion //IEquatable<Module>
    }
}
