using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velteza.Common.Base;
using Velteza.Services.Interfaces;

namespace Velteza.Services.Options
{
    /// <summary>
    /// Keeps named options in memory and in an XML file in a given folder.
    /// Each option is stored as text: simple values by their invariant text, others as XML.
    /// </summary>
    public class OptionsManager : Velteza.Common.Interfaces.IOptionsManagerV2
    {
        private const string RootElement = "Options";
        private const string OptionElement = "Option";
        private const string KeyAttribute = "Key";

        private readonly Dictionary<string, string> options = new Dictionary<string, string>();
        private readonly object optionsLock = new object();

        /// <summary>
        /// Creates an options manager whose file lies in <paramref name="directory"/>; its name follows
        /// the global "Options" property.
        /// </summary>
        public OptionsManager(string directory)
        {
            if (directory == null)
                throw new ArgumentNullException(nameof(directory));

            OptionsFilePath = Path.Combine(directory, OptionsName + "_Options.xml");
        }

        /// <summary>
        /// Base name of the options files: the global "Options" property, else "Options".
        /// </summary>
        internal static string OptionsName => GlobalPropertiesService.Instance.GetStringValueOrDefault("Options", "Options");

        /// <inheritdoc />
        public string OptionsFilePath { get; }

        /// <inheritdoc />
        public Result<T> GetOptionValue<T>(string key)
        {
            string text;
            lock (optionsLock)
            {
                if (key == null || !options.TryGetValue(key, out text))
                    return Result.Fail<T>($"Option \"{key}\" is not set.");
            }

            try
            {
                return Result.Ok((T)OptionValueConverter.FromText(typeof(T), text));
            }
            catch (Exception e)
            {
                return Result.Fail<T>($"Option \"{key}\" is not readable as {typeof(T).Name}: {e.Message}");
            }
        }

        /// <inheritdoc />
        public void SetOptionValue<T>(string key, T value, bool save = true)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));

            var type = typeof(T) == typeof(object) && value != null ? value.GetType() : typeof(T);
            lock (optionsLock)
            {
                if (value == null)
                    options.Remove(key);
                else
                    options[key] = OptionValueConverter.ToText(type, value);
            }

            if (save)
                SaveOptions();
        }

        /// <inheritdoc />
        public Result SaveOptions()
        {
            try
            {
                XDocument document;
                lock (optionsLock)
                {
                    document = new XDocument(new XElement(RootElement,
                        options.OrderBy(o => o.Key, StringComparer.Ordinal)
                               .Select(o => new XElement(OptionElement, new XAttribute(KeyAttribute, o.Key), o.Value))));
                }

                var directory = Path.GetDirectoryName(OptionsFilePath);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);

                document.Save(OptionsFilePath);
                return Result.Ok();
            }
            catch (Exception e)
            {
                return Result.Fail($"Options could not be saved to \"{OptionsFilePath}\": {e.Message}");
            }
        }

        /// <inheritdoc />
        public Result LoadOptions()
        {
            if (!File.Exists(OptionsFilePath))
                return Result.Fail($"Options file \"{OptionsFilePath}\" does not exist.");

            try
            {
                var document = XDocument.Load(OptionsFilePath);
                var loaded = new Dictionary<string, string>();
                foreach (var element in document.Root?.Elements(OptionElement) ?? Enumerable.Empty<XElement>())
                {
                    var key = (string)element.Attribute(KeyAttribute);
                    if (!string.IsNullOrEmpty(key))
                        loaded[key] = element.Value;
                }

                lock (optionsLock)
                {
                    options.Clear();
                    foreach (var pair in loaded)
                        options[pair.Key] = pair.Value;
                }

                return Result.Ok();
            }
            catch (Exception e)
            {
                return Result.Fail($"Options file \"{OptionsFilePath}\" could not be read: {e.Message}");
            }
        }
    }
}
