/*
 * Static facade that forwards each call about MAU types and medium types to one shared
 * ConnectionTypeConverter instance.
 */
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Utils;

namespace Dorroro.Domain.Utils
{
    public class MauTypeConverter
    {

        /// <summary>
        /// Created once by the static constructor before any member is used, and shared by every
        /// call.
        /// </summary>
        private static ConnectionTypeConverter connectionTypeConverter;
        static MauTypeConverter()
        {
            connectionTypeConverter = new ConnectionTypeConverter();
        }

        /// <summary>
        /// Forwards directly, so results and handling of unknown values are whatever
        /// ConnectionTypeConverter returns.
        /// </summary>
        public static string ConvertMauTypeToMediumType(MauTypeState mauType)
        {
            return connectionTypeConverter.ConvertMauTypeToMediumType(mauType);
        }

        public static bool IsMauTypeFiberOptic(MauTypeState mauType)
        {
            return connectionTypeConverter.IsMauTypeFiberOptic(mauType);
        }

        public static bool IsMauTypeUnknown(MauTypeState mauType)
        {
            return connectionTypeConverter.IsMauTypeUnknown(mauType);
        }

        public static string ConvertMauTypeToString(MauTypeState mauType)
        {
            return connectionTypeConverter.ConvertMauTypeToString(mauType);
        }

        /// <summary>
        /// Does the reverse mapping, from a scanner media type back to a MAU type.
        /// </summary>
        public static MauTypeState ConvertMediumTypeToMauType(ScannerMediaTypeEnum mediaType)
        {
            return connectionTypeConverter.ConvertMediumTypeToMauType(mediaType);
        }
    }
}
