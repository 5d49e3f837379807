using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velteza.Common;
using Velteza.Gsdml.ValueItemRanges.Domain;

namespace Velteza.Gsdml.ValueItemRanges
{
    /// <summary>
    /// Reads the range table "ValueItemRanges.xml" beside the program (or the given file), in the layout
    /// that Dorroro.IoModuleRanges.RangeParser writes:
    /// Range/RangeValues elements, AllowedRange elements that give each assign content of a value item its
    /// range, and DataItemParameterAssignment elements. Without the file the tables are empty.
    /// </summary>
    public class ValueItemRangeManager : IValueItemRangeManager
    {
        public const string DefaultFileName = "ValueItemRanges.xml";

        public ValueItemRangeManager()
            : this(Path.Combine(ApplicationPaths.ExeFolderPath, DefaultFileName))
        {
        }

        public ValueItemRangeManager(string filePath)
        {
            RangeAssignments = new Dictionary<string, IDictionary<int, IValueItemRange>>();
            ParameterAssignments = new ParameterAssignments();
            if (File.Exists(filePath))
            {
                Load(XDocument.Load(filePath));
            }
        }

        public IDictionary<string, IDictionary<int, IValueItemRange>> RangeAssignments { get; }

        public IParameterAssignments ParameterAssignments { get; }

        private void Load(XDocument document)
        {
            var ranges = new Dictionary<string, IValueItemRange>();
            foreach (var rangeElement in document.Descendants("Range"))
            {
                var range = new ValueItemRange((string)rangeElement.Attribute("RangeId"));
                foreach (var values in rangeElement.Descendants("RangeValues"))
                {
                    range.RangeValues[(int)values.Attribute("Id")] = new ValueItemRangeValue
                    {
                        UnitName = (string)values.Attribute("UnitName"),
                        MinValue = ToDouble(values, "MinValue"),
                        ZeroUnitsValue = ToDouble(values, "ZeroUnitsValue"),
                        MaxValue = ToDouble(values, "MaxValue"),
                        MinUnits = (int?)values.Attribute("MinUnits") ?? 0,
                        MaxUnits = (int?)values.Attribute("MaxUnits") ?? 0,
                        MinLimitValue = ToDouble(values, "MinLimitValue"),
                        MaxLimitValue = ToDouble(values, "MaxLimitValue"),
                        // The table holds no decimal flag and writes limits for every entry, so
                        // each range read from it is decimal and limited.
                        IsDecimal = true,
                        IsLimited = true
                    };
                }
                ranges[range.RangeID] = range;
            }

            foreach (var allowed in document.Descendants("AllowedRange"))
            {
                var assigned = new Dictionary<int, IValueItemRange>();
                foreach (var assignment in allowed.Descendants("Assignments"))
                {
                    var rangeId = (string)assignment.Attribute("RangeId");
                    IValueItemRange range;
                    // An unknown range id gives an empty range, so the content still counts as assigned.
                    assigned[(int)assignment.Attribute("AssignContent")] = ranges.TryGetValue(rangeId, out range) ? range : new ValueItemRange(rangeId);
                }
                RangeAssignments[(string)allowed.Attribute("ValueItemID")] = assigned;
            }

            foreach (var element in document.Descendants("DataItemParameterAssignment"))
            {
                var assignment = new ParameterAssignment();
                foreach (var channel in element.Descendants("ChannelParameter"))
                {
                    assignment.Channels.Add((string)channel.Attribute("Description"));
                }
                foreach (var unit in element.Descendants("TemperatureUnitParameter"))
                {
                    assignment.TemperatureUnits.Add((string)unit.Attribute("Description"));
                }
                ParameterAssignments.Assignments[(string)element.Attribute("DataItemDescription")] = assignment;
            }
        }

        private static double ToDouble(XElement element, string name)
        {
            var text = (string)element.Attribute(name);
            return string.IsNullOrEmpty(text) ? 0 : Convert.ToDouble(text, CultureInfo.InvariantCulture);
        }
    }
}
