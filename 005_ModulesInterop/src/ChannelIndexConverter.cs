using Dorroro.Domain.Utils;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop
{
    /// <summary>
    /// Turns a channel's one-based data index into the number its description shows.
    /// </summary>
    public static class ChannelIndexConverter
    {
        /// <summary>
        /// Devices whose channel numbers are remapped go through the channel converter (analog
        /// modules count on, others interleave); all others keep the data index.
        /// </summary>
        public static int ConvertIndex(int dataIndex, int deviceId, IoCheckerModuleCategory category)
        {
            if (!ExtraTreatment.ChangeChannelNumberDevices.Contains(deviceId))
            {
                return dataIndex;
            }

            return ChannelConverter.ResolveChannelNumber(deviceId, category != IoCheckerModuleCategory.Analog, dataIndex - 1);
        }
    }
}
