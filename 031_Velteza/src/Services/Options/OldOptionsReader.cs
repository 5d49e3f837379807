using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Velteza.Services.Options
{
    /// <summary>
    /// Reads the options file of the former format: single values and lists of values by key,
    /// as <c>&lt;Option Key=".." Value=".."/&gt;</c> and <c>&lt;OptionList Key=".."&gt;&lt;Item&gt;..&lt;/Item&gt;&lt;/OptionList&gt;</c>.
    /// </summary>
    public class OldOptionsReader
    {
        /// <summary>
        /// Creates a reader for the former options file in <paramref name="directory"/>.
        /// </summary>
        public OldOptionsReader(string directory)
        {
            if (directory == null)
                throw new ArgumentNullException(nameof(directory));

            AppDataOptionsFilePath = Path.Combine(directory, OptionsManager.OptionsName + ".xml");
        }

        /// <summary>
        /// Full path of the former options file.
        /// </summary>
        public string AppDataOptionsFilePath { get; }

        /// <summary>
        /// Single values by key, after <see cref="Load"/>.
        /// </summary>
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Lists of values by key, after <see cref="Load"/>.
        /// </summary>
        public Dictionary<string, List<string>> OptionLists { get; } = new Dictionary<string, List<string>>();

        /// <summary>
        /// Reads the former file; a missing or unreadable file leaves both collections empty.
        /// </summary>
        public void Load()
        {
            Options.Clear();
            OptionLists.Clear();
            if (!File.Exists(AppDataOptionsFilePath))
                return;

            XDocument document;
            try
            {
                document = XDocument.Load(AppDataOptionsFilePath);
            }
            catch (Exception)
            {
                return;
            }

            if (document.Root == null)
                return;

            foreach (var element in document.Root.Elements("Option"))
            {
                var key = (string)element.Attribute("Key");
                if (!string.IsNullOrEmpty(key))
                    Options[key] = (string)element.Attribute("Value") ?? element.Value;
            }

            foreach (var element in document.Root.Elements("OptionList"))
            {
                var key = (string)element.Attribute("Key");
                if (!string.IsNullOrEmpty(key))
                    OptionLists[key] = element.Elements("Item").Select(i => i.Value).ToList();
            }
        }
    }
}
