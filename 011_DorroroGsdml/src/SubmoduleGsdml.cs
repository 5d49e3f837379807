using System.Collections.Generic;

namespace Dorroro.Gsdml
{
    public class SubmoduleGsdml
    {
        /// <summary>
        /// Only AllowedInSubSlots is created here. FixedInSubslots stays null until assigned, so
        /// check it before enumerating.
        /// </summary>
        public SubmoduleGsdml()
        {
            this.AllowedInSubSlots = new HashSet<int>();
        }

        /// <summary>
        /// Unique id of an submodule.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Text id of the submodule (can be used to get the device names in other languages).
        /// </summary>
        public string TextId { get; set; }

        /// <summary>
        /// Name of the submodule.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Submodule ident number of the module.
        /// </summary>
        public string SubmoduleIdentNumber { get; set; }

        /// <summary>
        /// Subslot number which defines where each submodule should be plugged in.
        /// </summary>
        public string SubslotNumber { get; set; }

        /// <summary>
        /// List of subslots in which the submodule should be plugged in.
        /// </summary>
        public HashSet<int> FixedInSubslots { get; set; }

        /// <summary>
        /// List of subslots in which the submodule can be plugged in.
        /// </summary>
        public HashSet<int> AllowedInSubSlots { get; set; }
    }
}
