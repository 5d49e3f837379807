using System;
using Velteza.Gsdml.Domain.Factories;
using Velteza.Gsdml.Domain.Interfaces;

namespace Velteza.Gsdml.Parsing.Domain
{
    /// <summary>
    /// What a <see cref="Managers.GsdmlManagerBase"/> works with: its directory, the host's domain factory
    /// and the host's callbacks.
    /// </summary>
    public class GsdmlManagerUtilities
    {
        public string GsdDirectory { get; set; }

        public Action<IGsdmlProfile> NotifyFileChanged { get; set; }

        public Action NotifyFilesLoaded { get; set; }

        public IGsdmlDomainFactory GsdmlDomainFactory { get; set; }

        /// <summary>Key of encrypted add-on files; such files get no decoder here and are reported as not readable.</summary>
        public string ProfileEncryptionKey { get; set; }

        /// <summary>Tells whether a file path is an (encrypted) add-on file.</summary>
        public Func<string, bool> IsAddon { get; set; }
    }
}
