/*
 * Describes one bit data item and exposes its int offset to IGsdmlBitDataItem as a byte. Equality
 * and hashing use only BitOffset and TextId and ignore the descriptions, so equal items always
 * hash alike.
 */
using Velteza.Gsdml.Domain.Interfaces;

namespace Dorroro.Domain.Gsdml
{
    public class BitDataItem : IGsdmlBitDataItem
    {
        public int BitOffset { get; set; }
        public string Description { get; set; }
        public string TextId { get; set; }
        public string ShortDescription { get; set; }

        byte IGsdmlBitDataItem.BitOffset
        {
            get
            {
                // Only the low eight bits of the offset survive the cast.
                return (byte)this.BitOffset;
            }
            set
            {
                this.BitOffset = value;
            }
        }

        #region GetHashCode & Equals

        public override bool Equals(object obj)
        {
            BitDataItem other = obj as BitDataItem;

            if (other == null)
            {
                return false;
            }

            // Somtimes the data is not present (because UnitDiagManager is not used) in order to fix that we have to use TextId too
            return (this.BitOffset == other.BitOffset) && (this.TextId == other.TextId);
        }

        public override int GetHashCode()
        {
            // Items with a null TextId share this constant; otherwise BitOffset 3 gives 99 plus
            // the TextId string hash.
            int hash = 0x1E240;

            if (this.TextId != null)
            {
                hash = (33 * this.BitOffset.GetHashCode()) + this.TextId.GetHashCode();
            }

            return hash;
        }

        #endregion
    }
}
