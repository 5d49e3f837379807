namespace Dorroro.Gsdml.DeviceProfiles
{
    /// <summary>
    /// Ident numbers in the notation of a GSDML file.
    /// </summary>
    public static class IdentNumberExtensions
    {
        /// <summary>
        /// Writes an ident number as a GSDML file does, with eight hex digits: 1 gives "0x00000001".
        /// </summary>
        public static string ConvertToHexString(this uint identNumber)
        {
            return "0x" + identNumber.ToString("X8");
        }
    }
}
