/*
 * Describes single bits of a data item; BitDataItemGsdml keeps only the offset and text id.
 */
namespace Dorroro.Gsdml {
    
    public class BitDataItem {
        public int BitOffset { get; set; }
        public string Description { get; set; }
        public string TextId { get; set; }
        
        /// <summary>
        /// Value of ShortDescriptionT tag in gsdml file
        /// </summary>
        public string ShortDescription { get; set; }

        public override bool Equals(object obj) {
            var other = obj as BitDataItem;
            if (other == null) {
                return false;
            }

            // Equality uses only BitOffset and TextId; Description and ShortDescription are
            // ignored.
            return BitOffset == other.BitOffset && TextId == other.TextId;
        }

        public override int GetHashCode() {
            int hash = 123456;

            // With a null TextId every item hashes to the fixed start value, which still agrees
            // with Equals.
            if (TextId != null)
                hash = 33 * BitOffset.GetHashCode() + TextId.GetHashCode();

            return hash;
        }
    }
    public class BitDataItemGsdml {
        public byte BitOffset { get; set; }
        public string TextId { get; set; }
    }
}
