/*
 * Builds and holds the tables used to interpret I/O values. Ranges maps a range id to its Range,
 * RangeAssignments maps a value item id to the Range chosen by each assignment code, and
 * ParameterAssignments maps a data item to its parameter descriptions. Both constructors fill all
 * three from in-code builders through CreateAssignmentsXML. The private XML methods read the same
 * tables from FilePath or write them to it, using the element and attribute names the readers
 * expect, so a saved file can be loaded again. Loading resolves range ids through Ranges, so
 * ranges must be read before allowed ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Globalization;

namespace Dorroro.IoModuleRanges
{
    public class RangeParser
    {
        #region Construction

        public RangeParser()
        {
            Ranges = new Dictionary<string, Range>();
            RangeAssignments = new Dictionary<string, Dictionary<int, Range>>();
            ParameterAssignments = new Dictionary<string, ParameterAssignment>();

            // CreateAssignmentsXML assigns new dictionaries itself, so the three created just
            // above are replaced before anything is added.
            CreateAssignmentsXML();
            GetRangeAssignments();
            GetParameterAssignments();
        }

        public RangeParser(string filePath)
        {
            // FilePath is only stored here; the tables are still built in code, and the path is
            // read by the XML load and save methods.
            FilePath = filePath;

            Ranges = new Dictionary<string, Range>();
            RangeAssignments = new Dictionary<string, Dictionary<int, Range>>();
            ParameterAssignments = new Dictionary<string, ParameterAssignment>();

            CreateAssignmentsXML();

            GetRangeAssignments();
            GetParameterAssignments();
        }

        #endregion


        #region Properties

        public string FilePath { get; set; }
        public Dictionary<string, Dictionary<int, Range>> RangeAssignments { get; set; }
        public Dictionary<string, Range> Ranges { get; set; }
        public Dictionary<string, ParameterAssignment> ParameterAssignments { get; set; }
        #endregion

        #region Public Methods /Private Methods

        /// <summary>
        /// Gets a dictionary of key and its dictionary of assignment and the rangeObject to it.
        /// </summary>
        /// <returns>  Dictionary<string, Dictionary<int, Range>>
        /// </returns>

        public Dictionary<string, Dictionary<int, Range>> GetRangeAssignments()
        {
            return this.RangeAssignments;
        }

        /// <summary>
        /// Gets a dictionary of key and its ParameterAssignment Object to it
        /// </summary>
        /// <returns>
        /// dictionary of key and ParameterAssignment Object to it
        /// </returns>
        public Dictionary<string, ParameterAssignment> GetParameterAssignments()
        {
            return this.ParameterAssignments;
        }

        /// <summary>
        /// Fresh dictionaries are assigned first, so every call starts from empty tables, and
        /// "deactivated" is always present as a range with no sets. The builder instances are not
        /// kept, so their results reach the parser only through the dictionaries passed to them.
        /// </summary>
        private void CreateAssignmentsXML()
        {
            Ranges = new Dictionary<string, Range>();
            Ranges.Add("deactivated", new Range("deactivated"));

            RangeAssignments = new Dictionary<string, Dictionary<int, Range>>();
            ParameterAssignments = new Dictionary<string, ParameterAssignment>();

            new ET200SRanges(this.Ranges);

            new ET200SAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200SPRanges(this.Ranges);

            new ET200SPAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200MPAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200ecoPNAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200proAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200AlAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200MAllowedRanges(this.RangeAssignments, this.Ranges);

            new ET200SPHAAllowedRanges(this.RangeAssignments, this.Ranges);

            new HcsHeatingAllowedRanges(this.RangeAssignments, this.Ranges);

            // DataItemParameterAssignments adds its fixed entries straight into
            // ParameterAssignments, which must not already hold any of those keys.
            new DataItemParameterAssignments(this.ParameterAssignments);
        }

        /// <summary>
        /// Deserialize range definitions from XML-File.
        /// </summary>
        private void DeserializeRangesFromXml()
        {
            // Any failure, such as a missing file, a missing attribute or a number that does not
            // parse, is rethrown as an IOException naming FilePath, with the cause as inner
            // exception.
            try
            {
                XDocument xmlDoc = XDocument.Load(FilePath);
                // Ranges must be replaced before allowed ranges are read, because
                // GetAllowedRangesFromXml resolves each RangeId through this.Ranges.
                this.Ranges = GetRangesFromXml(xmlDoc);
                this.RangeAssignments = GetAllowedRangesFromXml(xmlDoc);
            }
            catch (Exception ex)
            {
                throw new IOException("Error when parsing document (" + FilePath + ")!", ex);
            }
        }

        private Dictionary<string, Range> GetRangesFromXml(XDocument xmlDoc)
        {
            Dictionary<string, Range> AllRanges = new Dictionary<string, Range>();
            Range Range;

            string id;
            string valueName;
            double minValue;
            double zeroValue;
            double maxValue;
            int minUnits;
            int maxUnits;
            double minLimitValue;
            double maxLimitValue;
            bool isDecimal;
            int key;

            // Descendants matches Range elements at any depth, and RangeValues elements do not
            // match because names compare exactly. Every attribute read below is required:
            // Attribute returns null when it is absent, and reading Value then throws.
            foreach (XElement range in xmlDoc.Descendants("Range"))
            {
                //Hole Value und Attribut herraus
                id = range.Attribute("RangeId").Value;
                Range = new Range();
                Range.RangeID = id;
                key = 0;
                foreach (XElement rangeValues in range.Descendants("RangeValues"))
                {
                    key = Convert.ToInt32(rangeValues.Attribute("Id").Value);
                    valueName = rangeValues.Attribute("UnitName").Value;
                    // Doubles parse with the invariant culture, so files use a dot as decimal
                    // separator whatever the machine's locale.
                    minValue = Convert.ToDouble(rangeValues.Attribute("MinValue").Value, CultureInfo.InvariantCulture);
                    zeroValue = Convert.ToDouble(rangeValues.Attribute("ZeroUnitsValue").Value, CultureInfo.InvariantCulture);
                    maxValue = Convert.ToDouble(rangeValues.Attribute("MaxValue").Value, CultureInfo.InvariantCulture);
                    minUnits = Convert.ToInt32(rangeValues.Attribute("MinUnits").Value);
                    maxUnits = Convert.ToInt32(rangeValues.Attribute("MaxUnits").Value);
                    minLimitValue = Convert.ToDouble(rangeValues.Attribute("MinLimitValue").Value, CultureInfo.InvariantCulture);
                    maxLimitValue = Convert.ToDouble(rangeValues.Attribute("MaxLimitValue").Value, CultureInfo.InvariantCulture);
                    // Every loaded set is decimal and, through the limited AddRange overload,
                    // clamps to its MinLimitValue and MaxLimitValue in GetValue.
                    isDecimal = true;

                    // A repeated Id inside one Range overwrites the earlier set.
                    Range.AddRange(key, valueName, minValue, zeroValue, maxValue, minUnits, maxUnits,minLimitValue,maxLimitValue, isDecimal);
                }

                // A RangeId that occurs twice in the file throws ArgumentException here.
                AllRanges.Add(id, Range);
            }
            return AllRanges;
        }

        private Dictionary<string, Dictionary<int, Range>> GetAllowedRangesFromXml(XDocument xmlDoc)
        {
            Dictionary<string, Dictionary<int, Range>> AllAllowedRanges = new Dictionary<string, Dictionary<int, Range>>();
            Dictionary<int, Range> Ranges = new Dictionary<int, Range>();
            Range Range;

            string valueItemID;
            int id;
            string rangeId;

            // The local Ranges holds one value item's assignments and hides the property, which is
            // why the lookup below is written this.Ranges.
            foreach (XElement allowedRange in xmlDoc.Descendants("AllowedRange"))
            {
                //Hole EinAttribut heraus
                Ranges = new Dictionary<int, Range>();
                valueItemID = allowedRange.Attribute("ValueItemID").Value;

                foreach (XElement assignments in allowedRange.Descendants("Assignments"))
                {
                    id = Convert.ToInt32(assignments.Attribute("AssignContent").Value);
                    rangeId = assignments.Attribute("RangeId").Value;

                    // Every assignment naming the same RangeId gets the same Range instance, so
                    // SelectedRange, IsOutOfRange and the log state are shared among them.
                    if (this.Ranges.TryGetValue(rangeId, out Range))
                    {
                        Ranges.Add(id, Range);
                    }
                    else
                    {
                        // An unknown RangeId yields a new Range with RangeID "not supported" and
                        // no sets, rather than an error.
                        Ranges.Add(Convert.ToInt32(id), new Range());
                    }
                }

                // A repeated ValueItemID throws ArgumentException here, as does a repeated
                // AssignContent within one item at the Add calls above.
                AllAllowedRanges.Add(valueItemID, Ranges);
            }
            return AllAllowedRanges;
        }

        /// <summary>
        /// Deserialize parameter assignments from XML-File.
        /// </summary>
        private void DeserializeAssignmentsFromXml()
        {
            // Errors are handled the same way as in the range loader; only ParameterAssignments is
            // replaced.
            try
            {
                XDocument xmlDoc = XDocument.Load(FilePath);
                this.ParameterAssignments = GetParameterAssignmentsFromXml(xmlDoc);
            }
            catch (Exception ex)
            {
                throw new IOException("Error when parsing document (" + FilePath + ")!", ex);
            }
        }

        private Dictionary<string, ParameterAssignment> GetParameterAssignmentsFromXml(XDocument xmlDoc)
        {
            Dictionary<string, ParameterAssignment> AllParameterAssignments = new Dictionary<string, ParameterAssignment>();
            string key;
            ParameterAssignment parAssignment;

            foreach (XElement dataItemAssignment in xmlDoc.Descendants("DataItemParameterAssignment"))
            {
                key = dataItemAssignment.Attribute("DataItemDescription").Value;
                parAssignment = new ParameterAssignment();

                // Descriptions are added in document order, which keeps the order written by
                // GetParameterAssignmentsElement.
                foreach (XElement channelParameter in dataItemAssignment.Descendants("ChannelParameter"))
                {
                    if (channelParameter != null)
                    {
                        parAssignment.Channels.Add(channelParameter.Attribute("Description").Value);
                    }
                }

                foreach (XElement temperatureUnitParameter in dataItemAssignment.Descendants("TemperatureUnitParameter"))
                {
                    if (temperatureUnitParameter != null)
                    {
                        parAssignment.TemperatureUnits.Add(temperatureUnitParameter.Attribute("Description").Value);
                    }
                }

                // A DataItemDescription that appears twice throws ArgumentException.
                AllParameterAssignments.Add(key, parAssignment);
            }
            return AllParameterAssignments;
        }

        /// <summary>
        /// Writes all three tables to FilePath in one document: Assignments contains
        /// RangeAssignments, which holds Ranges and AllowedRanges, followed by
        /// DataItemParameterAssignments. The readers use Descendants, so they find these elements
        /// regardless of this nesting.
        /// </summary>
        private void SerializeToXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode docNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, string.Empty, string.Empty);
            xmlDoc.AppendChild(docNode);

            XmlElement Assignments = xmlDoc.CreateElement("Assignments");
            XmlElement RangeAssignments = xmlDoc.CreateElement("RangeAssignments");
            XmlElement RangesElement = GetRangesElement(xmlDoc);
            XmlElement AllowedRangesElement = GetAllowedRangesElement(xmlDoc);
            XmlElement ParameterAssignmentsElement = GetParameterAssignmentsElement(xmlDoc);

            RangeAssignments.AppendChild(RangesElement);
            RangeAssignments.AppendChild(AllowedRangesElement);
            Assignments.AppendChild(RangeAssignments);
            Assignments.AppendChild(ParameterAssignmentsElement);
            xmlDoc.AppendChild(Assignments);
            try
            {
                // A failed save is written to the console and the method returns normally, unlike
                // the loaders, which rethrow.
                xmlDoc.Save(FilePath);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// IsDecimal and IsLimited are not written; on loading, GetRangesFromXml sets both to true
        /// for every set. Doubles use the invariant culture to match the reader.
        /// </summary>
        private XmlElement GetRangesElement(XmlDocument xmlDoc)
        {
            XmlElement Ranges = xmlDoc.CreateElement("Ranges");
            XmlElement Range;
            XmlElement RangeValues;

            //Ranges
            foreach (KeyValuePair<string, Range> range in this.Ranges)
            {
                Range = xmlDoc.CreateElement("Range");
                Range.SetAttribute("RangeId", range.Key);

                foreach (KeyValuePair<int, IoModuleRanges.RangeValues> rangeValue in range.Value.RangeValues)
                {
                    RangeValues = xmlDoc.CreateElement("RangeValues");
                    RangeValues.SetAttribute("Id", rangeValue.Key.ToString());
                    RangeValues.SetAttribute("UnitName", rangeValue.Value.ValueName);
                    RangeValues.SetAttribute("MinValue", rangeValue.Value.MinValue.ToString(CultureInfo.InvariantCulture));
                    RangeValues.SetAttribute("ZeroUnitsValue", rangeValue.Value.ZeroValue.ToString(CultureInfo.InvariantCulture));
                    RangeValues.SetAttribute("MaxValue", rangeValue.Value.MaxValue.ToString(CultureInfo.InvariantCulture));
                    RangeValues.SetAttribute("MinUnits", rangeValue.Value.MinUnits.ToString());
                    RangeValues.SetAttribute("MaxUnits", rangeValue.Value.MaxUnits.ToString());
                    RangeValues.SetAttribute("MinLimitValue", rangeValue.Value.MinLimitValue.ToString(CultureInfo.InvariantCulture));
                    RangeValues.SetAttribute("MaxLimitValue", rangeValue.Value.MaxLimitValue.ToString(CultureInfo.InvariantCulture));

                    Range.AppendChild(RangeValues);
                }
                Ranges.AppendChild(Range);
            }
            return Ranges;
        }

        /// <summary>
        /// Each assignment stores the Range's own RangeID, not its key in Ranges. A placeholder for
        /// an unknown id is written as "not supported" and becomes a placeholder again on reload
        /// unless a range with that id exists.
        /// </summary>
        private XmlElement GetAllowedRangesElement(XmlDocument xmlDoc)
        {
            XmlElement AllowedRanges = xmlDoc.CreateElement("AllowedRanges");
            XmlElement AllowedRange;
            XmlElement Assignments;

            //AllowedRanges
            foreach (KeyValuePair<string, Dictionary<int, Range>> allowedRange in this.RangeAssignments)
            {
                AllowedRange = xmlDoc.CreateElement("AllowedRange");

                AllowedRange.SetAttribute("ValueItemID", allowedRange.Key);

                foreach (KeyValuePair<int, Range> assignment in allowedRange.Value)
                {
                    Assignments = xmlDoc.CreateElement("Assignments");
                    Assignments.SetAttribute("AssignContent", assignment.Key.ToString());
                    Assignments.SetAttribute("RangeId", assignment.Value.RangeID);
                    AllowedRange.AppendChild(Assignments);
                }
                AllowedRanges.AppendChild(AllowedRange);
            }
            return AllowedRanges;
        }

        /// <summary>
        /// Channel parameters precede temperature-unit parameters within each item; the reader
        /// selects them by element name, so only the order inside each list matters.
        /// </summary>
        private XmlElement GetParameterAssignmentsElement(XmlDocument xmlDoc)
        {
            XmlElement ParAssignments = xmlDoc.CreateElement("DataItemParameterAssignments");
            XmlElement ParAssignment;
            XmlElement ChannelParameter;
            XmlElement TemperatureUnitParameter;

            foreach (KeyValuePair<string, ParameterAssignment> parAssignment in this.ParameterAssignments)
            {
                ParAssignment = xmlDoc.CreateElement("DataItemParameterAssignment");
                ParAssignment.SetAttribute("DataItemDescription", parAssignment.Key);

                foreach (string parameter in parAssignment.Value.Channels)
                {
                    ChannelParameter = xmlDoc.CreateElement("ChannelParameter");
                    ChannelParameter.SetAttribute("Description", parameter);

                    ParAssignment.AppendChild(ChannelParameter);
                }

                foreach (string parameter in parAssignment.Value.TemperatureUnits)
                {
                    TemperatureUnitParameter = xmlDoc.CreateElement("TemperatureUnitParameter");
                    TemperatureUnitParameter.SetAttribute("Description", parameter);

                    ParAssignment.AppendChild(TemperatureUnitParameter);
                }

                ParAssignments.AppendChild(ParAssignment);
            }
            return ParAssignments;
        }

        #endregion
    }
}
