/*
 * Groups VirtualSubmoduleItem objects under one id, order number, module name and ident number,
 * and adapts them to IGsdmlVirtualSubmoduleItems. The ident number is one uint, seen as a hex
 * string publicly and as a number through the interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class VirtualSubmoduleItems : IGsdmlVirtualSubmoduleItems
    {
        #region Private

        private uint submoduleIdentNumberUInt;
        #endregion // Private

        #region Constructors
        /// <summary>
        /// For use of scanner Xml data processing
        /// The ctor for initialization of primitive types is solution for XML serialization issue.
        /// </summary>
        public VirtualSubmoduleItems()
        {
            Id = string.Empty;
            OrderNumber = string.Empty;
            ModuleName = string.Empty;
            // Items starts empty so AddVirtualSubmoduleItem can append at once; ModuleId is left
            // null.
            Items = new List<VirtualSubmoduleItem>();
        }

        public VirtualSubmoduleItems(string id, string orderNumber, string moduleName, string submoduleIdentNumber)
            : this()
        {
            Id = id;
            OrderNumber = orderNumber;
            ModuleName = moduleName;
            // Passes through the hex setter, so the string is converted to the stored uint here.
            SubmoduleIdentNumber = submoduleIdentNumber;
        }

        #endregion // Constructors

        #region Public Properties

        public string Id { get; set; }

        public string OrderNumber { get; set; }

        public string ModuleId { get; set; }

        public string ModuleName { get; set; }

        public string SubmoduleIdentNumber
        {
            get { return submoduleIdentNumberUInt.ConvertToHex8(true); }
            set { submoduleIdentNumberUInt = value.ConvertHexToUInt(); }
        }

        public List<VirtualSubmoduleItem> Items { get; set; }

        #endregion // Public Properties

        #region Interface IGsdmlVirtualSubmoduleItems

        UInt32 IGsdmlVirtualSubmoduleItems.SubmoduleIdentNumber
        {
            // Reads and writes the raw field, skipping the hex conversion.
            get { return submoduleIdentNumberUInt; }
            set { submoduleIdentNumberUInt = value; }
        }

        IList<IGsdmlVirtualSubmoduleItem> IGsdmlVirtualSubmoduleItems.Items
        {
            // Builds a new list on each read; adding to it leaves Items unchanged.
            get { return Items.Cast<IGsdmlVirtualSubmoduleItem>().ToList(); }
        }

        public void AddVirtualSubmoduleItem(IGsdmlVirtualSubmoduleItem virtualSubmoduleItem)
        {
            // Adds only VirtualSubmoduleItem instances; null and other implementations are dropped
            // without error.
            if (virtualSubmoduleItem is VirtualSubmoduleItem) Items.Add(virtualSubmoduleItem as VirtualSubmoduleItem);
        }
        #endregion // Interface IGsdmlVirtualSubmoduleItems

    }
}
