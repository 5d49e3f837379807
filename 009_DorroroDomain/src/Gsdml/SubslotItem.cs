/*
 * Describes one subslot by number, name and text id, with the list of submodules usable there, and
 * adapts it to IGsdmlSubslotItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class SubslotItem : IGsdmlSubslotItem
    {
        #region Public Properties

        public string Name { get; set; }
        public UInt16 SubslotNumber { get; set; }
        public string TextId { get; set; }
        public IList<UseableSubmoduleItem> UseableSubmodules { get; set; }

        #endregion

        #region Interface ISubslotItem

        IList<IGsdmlUseableSubmoduleItem> IGsdmlSubslotItem.UseableSubmodules
        {
            // Returns a new list on each read; use AddUseableSubmodulesRange to change the stored
            // list.
            get { return UseableSubmodules.Cast<IGsdmlUseableSubmoduleItem>().ToList(); }
        }

        public void AddUseableSubmodulesRange(IList<IGsdmlUseableSubmoduleItem> useableSubmoduleItems)
        {
            // Entries that are not UseableSubmoduleItem, including nulls, are skipped; a null
            // argument throws from the foreach.
            foreach (var item in useableSubmoduleItems)
            {
                if (item is UseableSubmoduleItem) UseableSubmodules.Add(item as UseableSubmoduleItem);
            }
        }

        #endregion // Interface ISubslotItem

        #region Constructors

        public SubslotItem()
        {
            UseableSubmodules = new List<UseableSubmoduleItem>();
        }

        #endregion // Constructors
    }
}
