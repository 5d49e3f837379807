/*
 * Links a submodule target to its GsdmlSubmodule and to the subslot numbers where it is allowed
 * and used, exposing the submodule through IGsdmlUseableSubmoduleItem.
 */
using System;
using System.Collections.Generic;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class UseableSubmoduleItem : IGsdmlUseableSubmoduleItem
    {
        #region Public Properties

        public string SubmoduleItemTarget { get; set; }
        public List<UInt32> AllowedInSubslots { get; set; }
        public List<UInt32> UsedInSubslots { get; set; }
        public GsdmlSubmodule Submodule { get; set; }

        #endregion

        #region Interface IUseableSubmoduleItem

        IGsdmlSubmodule IGsdmlUseableSubmoduleItem.Submodule
        {
            get { return Submodule; }
            set
            {
                // Null or another IGsdmlSubmodule implementation is ignored, keeping the current
                // Submodule.
                if (value is GsdmlSubmodule)
                    Submodule = value as GsdmlSubmodule;
            }
        }

        #endregion // Interface IUseableSubmoduleItem

        #region Constructors

        public UseableSubmoduleItem()
        {
            // The subslot lists start empty, while Submodule stays null until assigned.
            AllowedInSubslots = new List<UInt32>();
            UsedInSubslots = new List<UInt32>();
        }

        #endregion // Constructors
    }
}
