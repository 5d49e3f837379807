namespace Velteza.Scanner.Domain.Utils
{
    using Dorroro.Domain;
    using Velteza.Scanner.Domain.Converters;

    /// <summary>
    /// Converts the product's MAU types for display and medium checks. It lives beside
    /// MauTypeState because its methods take and give that type.
    /// </summary>
    public class ConnectionTypeConverter
    {
        public string ConvertMauTypeToMediumType(MauTypeState mauType)
        {
            // Both enums are cast through int, so MauTypeState and ScannerMauTypeState must keep
            // the same number for each MAU type.
            switch (ScannerMauTypeConverter.GetMediaType((ScannerMauTypeState)(int)mauType))
            {
                case ScannerMediaTypeEnum.FiberOptic:
                    return "Fiber optic";
                case ScannerMediaTypeEnum.Copper:
                    return "Copper";
                // Any other media type shows as "Unknown".
                default:
                    return "Unknown";
            }
        }

        public bool IsMauTypeFiberOptic(MauTypeState mauType)
        {
            return ScannerMauTypeConverter.IsMauTypeFiberOptic((ScannerMauTypeState)(int)mauType);
        }

        public bool IsMauTypeUnknown(MauTypeState mauType)
        {
            return ScannerMauTypeConverter.IsMauTypeUnknown((ScannerMauTypeState)(int)mauType);
        }

        public string ConvertMauTypeToString(MauTypeState mauType)
        {
            return ScannerMauTypeConverter.ToDisplayString((ScannerMauTypeState)(int)mauType);
        }

        public MauTypeState ConvertMediumTypeToMauType(ScannerMediaTypeEnum mediaType)
        {
            // The same numeric mapping is used in the other direction.
            return (MauTypeState)(int)ScannerMauTypeConverter.FromMediaType(mediaType);
        }
    }
}
