using System;
using Velteza.Common.Base;
using Velteza.Gsdml.Domain.Factories;
using Velteza.Gsdml.Domain.Interfaces;
using Velteza.Gsdml.Parsing.Domain;

namespace Velteza.Gsdml.Parsing.Builders
{
    /// <summary>
    /// Checks and builds the <see cref="GsdmlManagerUtilities"/>: a directory and a domain factory are required.
    /// </summary>
    public class GsdmlManagerUtilitiesBuilder
    {
        public string GsdDirectory { get; set; }

        public Action<IGsdmlProfile> NotifyFileChanged { get; set; }

        public Action NotifyFilesLoaded { get; set; }

        public IGsdmlDomainFactory GsdmlDomainFactory { get; set; }

        public string ProfileEncryptionKey { get; set; }

        public Func<string, bool> IsAddon { get; set; }

        /// <summary>
        /// Fails on a null or empty directory or a missing factory. The optional delegates get
        /// defaults, and the encryption key is passed on as given, null included.
        /// </summary>
        public Result<GsdmlManagerUtilities> Build()
        {
            if (string.IsNullOrEmpty(GsdDirectory))
            {
                return Result.Fail<GsdmlManagerUtilities>("No GSD directory given.");
            }

            if (GsdmlDomainFactory == null)
            {
                return Result.Fail<GsdmlManagerUtilities>("No GSDML domain factory given.");
            }

            // Do-nothing callbacks and an IsAddon that answers false let the manager call these
            // without null checks.
            return Result.Ok(new GsdmlManagerUtilities
            {
                GsdDirectory = GsdDirectory,
                NotifyFileChanged = NotifyFileChanged ?? (profile => { }),
                NotifyFilesLoaded = NotifyFilesLoaded ?? (() => { }),
                GsdmlDomainFactory = GsdmlDomainFactory,
                ProfileEncryptionKey = ProfileEncryptionKey,
                IsAddon = IsAddon ?? (path => false)
            });
        }
    }
}
