namespace Velteza.Scanner.Domain.Converters
{
    using System.Collections.Generic;

    /// <summary>
    /// Tells what a MAU type says about a port's medium.
    /// </summary>
    public static class ScannerMauTypeConverter
    {
        private static readonly HashSet<int> FiberOpticTypes = new HashSet<int>
        {
            6, 7, 8, 12, 13, 17, 18, 21, 22, 23, 24, 25, 26, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40,
            44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 59, 60, 61, 62, 63, 64, 65, 66, 67, 68, 69,
            72, 73, 74, 76, 77, 78
        };

        public static bool IsMauTypeFiberOptic(ScannerMauTypeState mauType)
        {
            return FiberOpticTypes.Contains((int)mauType);
        }

        public static bool IsMauTypeUnknown(ScannerMauTypeState mauType)
        {
            return mauType == ScannerMauTypeState.Unknown || !System.Enum.IsDefined(typeof(ScannerMauTypeState), mauType);
        }

        /// <summary>
        /// The medium of the port: fibre optic, copper or unknown.
        /// </summary>
        public static ScannerMediaTypeEnum GetMediaType(ScannerMauTypeState mauType)
        {
            if (IsMauTypeUnknown(mauType))
            {
                return ScannerMediaTypeEnum.Unknown;
            }

            return IsMauTypeFiberOptic(mauType) ? ScannerMediaTypeEnum.FiberOptic : ScannerMediaTypeEnum.Copper;
        }

        /// <summary>
        /// The MAU type's name without its prefix, for example "100BaseTXFD".
        /// </summary>
        public static string ToDisplayString(ScannerMauTypeState mauType)
        {
            return IsMauTypeUnknown(mauType) ? "Unknown" : mauType.ToString().Substring(3);
        }

        /// <summary>
        /// A usual full-duplex MAU type of the given medium.
        /// </summary>
        public static ScannerMauTypeState FromMediaType(ScannerMediaTypeEnum mediaType)
        {
            switch (mediaType)
            {
                case ScannerMediaTypeEnum.Copper:
                    return ScannerMauTypeState.Mau100BaseTXFD;
                case ScannerMediaTypeEnum.FiberOptic:
                    return ScannerMauTypeState.Mau100BaseFXFD;
                default:
                    return ScannerMauTypeState.Unknown;
            }
        }
    }
}
