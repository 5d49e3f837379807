using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.Domain.Model
{
    /// <summary>
    /// A loaded GSDML file: its device and modules, and the file's elements from which IO data,
    /// parameter records and diagnosis texts are read when asked for.
    /// </summary>
    public class GsdmlProfile : IGsdmlProfile
    {
        public GsdmlProfile(string filePath, XElement root, DateTime fileDate)
        {
            FilePath = filePath;
            Root = root;
            FileDate = fileDate;
            Modules = new List<IGsdmlModule>();
            ModuleElements = new Dictionary<IGsdmlModule, XElement>();
            UseableModuleIds = new Dictionary<IGsdmlModule, List<string>>();
            Texts = new Dictionary<string, string>();
        }

        public string FilePath { get; }

        public bool IsAddOn { get; set; }

        public bool IsDefault { get; set; }

        public DateTime FileDate { get; }

        public IGsdmlDevice Device { get; set; }

        public IList<IGsdmlModule> Modules { get; }

        /// <summary>The ApplicationProcess element of the file.</summary>
        public XElement Root { get; }

        /// <summary>The DeviceAccessPointItem or ModuleItem element of each module.</summary>
        public IDictionary<IGsdmlModule, XElement> ModuleElements { get; }

        /// <summary>The ids of the modules each head module (DAP) takes.</summary>
        public IDictionary<IGsdmlModule, List<string>> UseableModuleIds { get; }

        /// <summary>Texts of the current language by text id.</summary>
        public IDictionary<string, string> Texts { get; set; }

        public string Text(string textId)
        {
            string text;
            return textId != null && Texts.TryGetValue(textId, out text) ? text : textId ?? string.Empty;
        }
    }
}
