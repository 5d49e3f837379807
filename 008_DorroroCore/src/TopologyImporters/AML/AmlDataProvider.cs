using System;
using System.IO;
using System.Threading;
using System.Xml;
using Dorroro.Core.Properties;
using Dorroro.Core.TopologyImporters.AML.Converters;
using Dorroro.Core.TopologyImporters.Domain;
using Velteza.CAx.Service.Domain.CAEX;
using Velteza.Common.Base;
using Velteza.Common.ConverterPattern.Extensions;
using Velteza.Services.Interfaces;

namespace Dorroro.Core.TopologyImporters.AML
{
    /// <summary>
    /// Reads a topology from an AML (CAEX) export of an automation project: the first instance
    /// hierarchy is the project.
    /// </summary>
    public class AmlDataProvider : TopologyDataProvider
    {
        public AmlDataProvider(IOptionsManagerV2 optionsManager) : base(optionsManager)
        {
            Key = "AmlDataProvider";
        }

        /// <summary>
        /// Reads the topology, leaving out devices without interfaces.
        /// </summary>
        public override Result<Dorroro.Domain.Topology> GetTopology(string path, CancellationToken ct)
        {
            return GetTopology(path, true, ct);
        }

        /// <summary>
        /// Reads the topology; with <paramref name="filterEmptyDevices"/> unset every device is
        /// taken. A file that cannot be read or converted gives a failed result with the reason.
        /// </summary>
        public Result<Dorroro.Domain.Topology> GetTopology(string path, bool filterEmptyDevices, CancellationToken ct)
        {
            try
            {
                var file = CAEXFile.Load(path);
                if (file.InstanceHierarchy.Count == 0)
                    return Fail("the file holds no instance hierarchy");

                // A fresh set per call keeps the dictionaries of one import out of the next.
                var converters = new AmlConvertersFactory().Create();
                if (!filterEmptyDevices)
                    converters.AddConverter(new TopologyUnfilteredConverter(converters));

                return Result.Ok(file.InstanceHierarchy[0].Convert<InternalElementType, Dorroro.Domain.Topology>(converters));
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is FormatException || e is UnauthorizedAccessException
                || e is ArgumentException || e is InvalidOperationException || e is NullReferenceException)
            {
                return Fail(e.Message);
            }
        }

        private static Result<Dorroro.Domain.Topology> Fail(string reason)
        {
            return Result.Fail<Dorroro.Domain.Topology>(string.Format(Resources.Msg_DorroroCore_TopologyImporters_AmlDataProvider_TopologyConversionFailed, reason));
        }
    }
}
