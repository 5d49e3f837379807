using System;
using System.Collections.Concurrent;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Velteza.Common.Base;

namespace Velteza.Services.Xml
{
    /// <summary>
    /// Reads and writes objects as XML files, reporting the outcome as a result.
    /// </summary>
    public static class XmlService
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> serializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// An XML serializer for <paramref name="type"/>, made once per type.
        /// </summary>
        public static XmlSerializer CreateInstanceOfXmlSerializer(Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            return serializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        /// <summary>
        /// Reads a <typeparamref name="T"/> from the XML file at <paramref name="filePath"/>.
        /// Encrypted files are not readable: no decoder is available.
        /// </summary>
        public static Result<T> Deserialize<T>(string filePath, XmlOptions options = null)
        {
            if (string.IsNullOrEmpty(filePath))
                return Result.Fail<T>("No file path given.");

            if (!File.Exists(filePath))
                return Result.Fail<T>($"File \"{filePath}\" does not exist.");

            if (options != null && options.IsEncrypted)
                return Result.Fail<T>($"File \"{filePath}\" is encrypted and cannot be read.");

            try
            {
                var serializer = CreateInstanceOfXmlSerializer(typeof(T));
                using (var stream = File.OpenRead(filePath))
                using (var reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
                {
                    return Result.Ok((T)serializer.Deserialize(reader));
                }
            }
            catch (Exception e)
            {
                var message = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
                return Result.Fail<T>($"File \"{filePath}\" could not be read: {message}");
            }
        }

        /// <summary>
        /// Writes <paramref name="value"/> as XML to <paramref name="filePath"/>, replacing the file.
        /// Encrypted writing is not available.
        /// </summary>
        public static Result Serialize<T>(T value, string filePath, XmlOptions options = null)
        {
            if (string.IsNullOrEmpty(filePath))
                return Result.Fail("No file path given.");

            if (value == null)
                return Result.Fail("Nothing to write.");

            if (options != null && options.IsEncrypted)
                return Result.Fail($"File \"{filePath}\" cannot be written encrypted.");

            try
            {
                var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);

                var type = typeof(T) == typeof(object) ? value.GetType() : typeof(T);
                var serializer = CreateInstanceOfXmlSerializer(type);
                using (var writer = XmlWriter.Create(filePath, new XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(writer, value);
                }

                return Result.Ok();
            }
            catch (Exception e)
            {
                var message = e.InnerException != null ? e.Message + " " + e.InnerException.Message : e.Message;
                return Result.Fail($"File \"{filePath}\" could not be written: {message}");
            }
        }
    }
}
