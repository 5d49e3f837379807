/*
 * Holds one value string with its description text.
 */
using Dorroro.Utilities.SerializableCollections;


namespace Dorroro.Gsdml {
    public class Assignment {
        public string Value { get; set; }
        public string Description { get; set; }
    }
}
