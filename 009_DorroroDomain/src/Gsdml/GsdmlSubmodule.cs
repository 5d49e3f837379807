/*
 * Holds one submodule's description with mutable sets of subslot numbers and an isochrone-mode
 * object, and adapts it to IGsdmlSubmodule. The ident number lives in one uint field that can be
 * read and written both as a hex string and, through the interface, as a raw number, so each view
 * sees writes made through the other.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Velteza.Common.Extensions;
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class GsdmlSubmodule : IGsdmlSubmodule
    {
        #region Private

        /// <summary>
        /// Single store behind both SubmoduleIdentNumber views; it stays 0 until either setter
        /// runs.
        /// </summary>
        private uint submoduleIdentNumberUInt;

        #endregion Private

        #region Constructors
        public GsdmlSubmodule()
        {
            AllowedInSubSlots = new HashSet<int>();
            FixedInSubslots = new HashSet<int>();
            UsedInSubslots = new HashSet<int>();
            // The sets start empty and IsochroneMode already exists, so callers can add or read
            // without creating them first.
            IsochroneMode = new SubmoduleIsochroneMode();
        }

        #endregion // Constructors

        #region Public Properties

        public bool IsUseableSubmodule { get; set; }

        public string Id { get; set; }

        public uint Api { get; set; }

        public string TextId { get; set; }

        public string Name { get; set; }

        public string SubmoduleIdentNumber
        {
            get { return submoduleIdentNumberUInt.ConvertToHex8(true); }
            set { submoduleIdentNumberUInt = value.ConvertHexToUInt(); }
        }

        public string SubslotNumber { get; set; }

        public bool PROFIsafeSupported { get; set; }

        public SubmoduleIsochroneMode IsochroneMode { get; set; }

        public HashSet<int> FixedInSubslots { get; set; }

        public HashSet<int> AllowedInSubSlots { get; set; }

        public HashSet<int> UsedInSubslots { get; set;}

        #endregion

        #region Interface IGsdmlSubmodule

        uint IGsdmlSubmodule.SubmoduleIdentNumber
        {
            get { return submoduleIdentNumberUInt; }
            set { submoduleIdentNumberUInt = value; }
        }

        IGsdmlIsochroneMode IGsdmlSubmodule.IsochroneMode
        {
            get { return IsochroneMode; }
            // Null or any other IGsdmlIsochroneMode implementation is ignored, leaving the current
            // object in place.
            set { if (value is SubmoduleIsochroneMode) IsochroneMode = value as SubmoduleIsochroneMode; }
        }

        #endregion // Interface IGsdmlSubmodule
    }
}
