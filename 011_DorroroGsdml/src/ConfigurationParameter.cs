/*
 * Holds one configuration parameter as read: offsets, bit length, default and allowed values are
 * kept as strings, not numbers, together with flags for being changeable and visible.
 */
using Dorroro.Utilities.SerializableCollections;

namespace Dorroro.Gsdml {
    public class ConfigurationParameter {
        public string Description { get; set; }
        public string DataType { get; set; }
        public string ByteOffset { get; set; }
        public string BitOffset { get; set; }
        public string BitLength { get; set; }
        public string DefaultValue { get; set; }
        public string AllowedValues { get; set; }
        public string TextId { get; set; }
        public string ValueItemTarget { get; set; }
        public bool Changeable{ get; set; }
        public bool Visible { get; set; }
    }
}
