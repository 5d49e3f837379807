namespace Dorroro.Core.Gsdml
{
    using System.Collections.Generic;

    using Dorroro.Domain.Gsdml;

    using Velteza.Gsdml.ValueItemRanges;
    using Velteza.Gsdml.ValueItemRanges.Domain;
    using Dorroro.Common.Interfaces;

    /// <summary>
    ///     Represents and wraps all information regarding the ValueItemRanges in Domain.Gsdml, so to make accessing and
    ///     creating the ranges simpler for the user.
    /// </summary>
    public class GsdmlValueItemRangeManager : IGsdmlValueItemRangeManager
    {
        /// <summary>
        ///     Initializes a new instance of the GsdmlValueItemRangeManager class.
        /// </summary>
        public GsdmlValueItemRangeManager()
        {
            // The manager is created here and never replaced, since the setter is private, so
            // range assignments must be filled on this instance before ranges are assigned.
            this.RangeParser = new ValueItemRangeManager();
        }

        /// <summary>
        ///     Gets the RangeParser that is responsible for parsing the value item ranges in the Gsdx file.
        /// </summary>
        /// <value>RangeParser that is responsibe for parsing the range information.</value>
        public IValueItemRangeManager RangeParser { get; private set; }

        /// <summary>
        ///     Assigns the <see name="RangeParser" /> ranges so that its range information is accessible with the domain.
        /// </summary>
        /// <param name="records">The module configurationRecords to update with its parameter updated ranges.</param>
        public void AssignModuleParameterRanges(ModuleConfigurationRecords records)
        {
            // Records is enumerated without a null check, so records and its Records collection
            // must be non-null.
            foreach (ConfigurationRecord record in records.Records)
            {
                foreach (ModuleParameter p in record.Parameters)
                {
                    // A non-empty ValueItemTarget takes precedence over the parameter Id as the
                    // lookup key; an empty target falls back to the Id.
                    var item = !string.IsNullOrEmpty(p.ValueItemTarget) ? p.ValueItemTarget : p.Id;
                    // Parameters with no matching key keep their existing Ranges untouched.
                    if (item != null && this.RangeParser.RangeAssignments.ContainsKey(item))
                    {
                        // The ranges are copied into a new dictionary, so later edits to a
                        // parameter's Ranges do not alter the shared assignments; the cast assumes
                        // the stored value implements that dictionary interface.
                        p.Ranges = new Dictionary<int, IValueItemRange>((IDictionary<int, IValueItemRange>)this.RangeParser.RangeAssignments[item]);
                    }
                }
            }
        }
    }
}
