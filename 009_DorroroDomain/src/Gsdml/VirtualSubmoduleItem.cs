/*
 * Describes a virtual submodule by id, order number, module name and ident number, with fixed
 * subslots and an attached GsdmlSubmodule. The constructors chain, so each starts from the
 * parameterless defaults and then overrides fields. The ident number is kept as one uint, shown as
 * a hex string publicly and as a number through IGsdmlVirtualSubmoduleItem.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class VirtualSubmoduleItem : IGsdmlVirtualSubmoduleItem
    {
        #region Private

        /// <summary>
        /// Shared store for the string and numeric ident-number views; it stays 0 until set.
        /// </summary>
        private uint submoduleIdentNumberUInt;
        #endregion // Private

        #region Constructors
        /// <summary>
        /// For use of scanner Xml data processing
        /// The ctor for initialization of primitive types is solution for XML serialization issue.
        /// </summary>
        public VirtualSubmoduleItem()
        {
            Id = string.Empty;
            OrderNumber = string.Empty;
            ModuleName = string.Empty;
            FixedInSubslots = new HashSet<Int32>();
            // The default Submodule is a fresh GsdmlSubmodule whose fields are not copied from
            // this item.
            Submodule = new GsdmlSubmodule();
        }

        public VirtualSubmoduleItem(string id, string orderNumber, string moduleName, string submoduleIdentNumber)
            : this()
        {
            Id = id;
            OrderNumber = orderNumber;
            ModuleName = moduleName;
            SubmoduleIdentNumber = submoduleIdentNumber;
        }

        public VirtualSubmoduleItem(string id, string orderNumber, string moduleName, string submoduleIdentNumber, HashSet<Int32> fixedInSubslots)
            : this(id, orderNumber, moduleName, submoduleIdentNumber)
        {
            // Stores the caller's set itself, so later changes to that set show up here.
            FixedInSubslots = fixedInSubslots;
            // Only this constructor copies the ident number, name and id into Submodule; the
            // four-argument one keeps the empty default.
            Submodule = new GsdmlSubmodule() { SubmoduleIdentNumber = submoduleIdentNumber, Name = moduleName, Id = id };
        }

        #endregion // Constructors

        #region Public Properties

        public string Id { get; set; }

        public string OrderNumber { get; set; }

        /// <summary>
        /// No constructor sets ModuleId, so it stays null until assigned.
        /// </summary>
        public string ModuleId { get; set; }

        public string ModuleName { get; set; }

        public string SubmoduleIdentNumber
        {
            get { return submoduleIdentNumberUInt.ConvertToHex8(true); }
            set { submoduleIdentNumberUInt = value.ConvertHexToUInt(); }
        }

        /// <summary>
        /// XmlSerializer skips this and Submodule, so after deserialization they keep the
        /// parameterless constructor's defaults.
        /// </summary>
        [XmlIgnore]
        public HashSet<int> FixedInSubslots { get; set; }

        public uint Api { get; set; }

        [XmlIgnore]
        public GsdmlSubmodule Submodule { get; set; }
        #endregion // Public Properties

        #region Interface IVirtualSubmoduleItem

        UInt32 IGsdmlVirtualSubmoduleItem.SubmoduleIdentNumber
        {
            get { return submoduleIdentNumberUInt; }
            set { submoduleIdentNumberUInt = value; }
        }

        IGsdmlSubmodule IGsdmlVirtualSubmoduleItem.Submodule
        {
            get { return Submodule; }
            set
            {
                // Null or another IGsdmlSubmodule implementation leaves Submodule unchanged.
                if (value is GsdmlSubmodule)
                    Submodule = value as GsdmlSubmodule;
            }
        }

        #endregion // Interface IVirtualSubmoduleItem
    }
}
