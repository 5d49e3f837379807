/*
 * Converts a module's byte, bit or channel position into the label or number shown for it, using
 * special rules for some device IDs.
 */
using Velteza.Scanner.Domain.Utils;
using System.Linq;

namespace Dorroro.Domain.Utils
{
    public static class ChannelConverter
    {
        /// <summary>
        /// For devices 787, 786 and 797, byteOffset 2 and bitOffset 5 give "c.5". Any other device
        /// gets the flat bit number, so the same offsets give "21" (5 + 2*8).
        /// </summary>
        public static string ResolveDigitalChannelName(int deviceId, int byteOffset, int bitOffset)
        {
            bool isSpecialDigitalChannel = deviceId == 787 || deviceId == 786 || deviceId == 797;
            string digitalChannelName = string.Empty;

            if (isSpecialDigitalChannel)
            {
                digitalChannelName = $"{System.Convert.ToChar((int)'a' + byteOffset)}.{bitOffset}";
            }
            else
            {
                digitalChannelName = $"{bitOffset + (byteOffset * 8)}";
            }

            return digitalChannelName;
        }

        /// <summary>
        /// Devices in ExtraTreatment.ChangeChannelNumberDevices get 1-based numbers. Digital
        /// indexes 0, 1, 2 and 3 map to 1, 5, 2 and 6, because after adding 1, odd values take
        /// value/2+1 and even values take value/2+4. Analog indexes just add 1. Every other device
        /// keeps the index unchanged.
        /// </summary>
        public static int ResolveChannelNumber(int deviceId, bool isDigital, int channelIndex)
        {
            int channelNumber = channelIndex;

            if (ExtraTreatment.ChangeChannelNumberDevices.Contains(deviceId))
            {
                if (isDigital)
                {
                    channelNumber++;
                    if (channelNumber % 2 == 0)
                    {
                        channelNumber = (channelNumber / 2) + 4;
                    }
                    else
                    {
                        channelNumber = (channelNumber / 2) + 1;
                    }
                }
                else
                {
                    channelNumber++;
                }
            }

            return channelNumber;
        }
    }
}
