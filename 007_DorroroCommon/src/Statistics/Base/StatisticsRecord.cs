/*
 * One named counter serialized as Key and Value XML attributes; the parameterless constructor,
 * which XmlSerializer needs, gives an empty key and a zero count.
 */
using System;
using System.Xml.Serialization;

namespace Dorroro.Common.Statistics.Base
{
    [Serializable]
    public class StatisticsRecord
    {
        public StatisticsRecord()
        {
            Key = string.Empty;
            Value = 0;
        }

        public StatisticsRecord(string key, uint value)
        {
            Key = key;
            Value = value;
        }

        [XmlAttribute(AttributeName = "Key")]
        public string Key { get; set; }

        [XmlAttribute(AttributeName = "Value")]
        public uint Value { get; set; }
    }
}
