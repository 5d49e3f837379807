/*
 * Holds, for one data item, an ordered list of channel-parameter descriptions and a list of
 * temperature-unit descriptions; the constructor creates both empty so callers can add to them
 * right away.
 */
using System.Collections.ObjectModel;

namespace Dorroro.IoModuleRanges
{
    public class ParameterAssignment
    {
        #region Construction

        public ParameterAssignment()
        {
            Channels = new Collection<string>();
            TemperatureUnits = new Collection<string>();
        }

        #endregion

        #region Properties

        public Collection<string> Channels { get; set; }

        public Collection<string> TemperatureUnits { get; set; }

        #endregion

    }
}
