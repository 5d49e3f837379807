/*
 * Root object for XML serialization of statistics: a Statistics element holding a
 * GeneralStatisticsRecords list of GeneralStatisticsRecord items, which starts empty rather than
 * null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dorroro.Common.Statistics.Base
{
    [Serializable]
    [XmlRoot("Statistics")]
    public class DorroroStatistics
    {
        public DorroroStatistics()
        {
            GeneralStatisticsRecords = new List<StatisticsRecord>();
        }

        [XmlArray("GeneralStatisticsRecords")]
        [XmlArrayItem("GeneralStatisticsRecord")]
        public List<StatisticsRecord> GeneralStatisticsRecords { get; set; }
    }
}
