namespace Velteza.Services.Xml
{
    /// <summary>
    /// How <see cref="XmlService"/> reads or writes a file.
    /// </summary>
    public class XmlOptions
    {
        /// <summary>
        /// True when the file content is encrypted with <see cref="Key"/>.
        /// </summary>
        public bool IsEncrypted { get; set; }

        /// <summary>
        /// Key of an encrypted file.
        /// </summary>
        public string Key { get; set; }
    }
}
