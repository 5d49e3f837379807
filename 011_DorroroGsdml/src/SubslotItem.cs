using System.Collections.Generic;

namespace Dorroro.Gsdml
{
    /// <summary>
    /// Name has an internal setter, so only this assembly can set it. UseableSubmodules is not
    /// created and stays null until assigned.
    /// </summary>
    public class SubslotItem
    {
        /// <summary>
        /// Name of the subslot.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Number of the subslot.
        /// </summary>
        public ushort SubslotNumber { get; set; }

        /// <summary>
        /// TextId to get the name/info from the text list (needed to support multiple languages).
        /// </summary>
        public string TextId { get; set; }

        /// <summary>
        /// List of alloed or fixed submodules in this subslot.
        /// </summary>
        public List<UseableSubmoduleItem> UseableSubmodules { get; set; }
    }

    /// <summary>
    /// Information about allowed submodules in a subslot.
    /// </summary>
    public class UseableSubmoduleItem
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public UseableSubmoduleItem()
        {
            // Both subslot lists start empty. Submodule stays null until assigned.
            this.AllowedInSubslots = new List<uint>();
            this.UsedInSubslots = new List<uint>();
        }

        /// <summary>
        /// Id of the submodule item.
        /// </summary>
        public string SubmoduleItemTarget { get; set; }

        /// <summary>
        /// Allowed subslots of the submodule.
        /// </summary>
        public List<uint> AllowedInSubslots { get; set; }

        /// <summary>
        /// Used subslots of the submodule.
        /// </summary>
        public List<uint> UsedInSubslots { get; set; }

        /// <summary>
        /// All imformations of the submodule which is related to the item target.
        /// </summary>
        public SubmoduleGsdml Submodule { get; set; }
    }
}
