using Velteza.Common.Extensions;

namespace Dorroro.Scanner.Utilities.Extensions
{
    /// <summary>
    /// Hex text of record values as the I&amp;M data shows them.
    /// </summary>
    public static class HexExtension
    {
        public static string ConvertToHex4(ushort value, bool withPrefix)
        {
            return value.ConvertToHex4(withPrefix);
        }
    }
}
