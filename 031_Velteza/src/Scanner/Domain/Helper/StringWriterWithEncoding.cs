namespace Velteza.Scanner.Domain.Helper
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// A string writer that reports the given encoding, so XML written through it declares that
    /// encoding rather than UTF-16.
    /// </summary>
    public class StringWriterWithEncoding : StringWriter
    {
        private readonly Encoding encoding;

        public StringWriterWithEncoding(Encoding encoding)
        {
            this.encoding = encoding;
        }

        public override Encoding Encoding => this.encoding;
    }
}
