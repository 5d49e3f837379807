/*
 * Loads a TIA project from a file path with TiaCAxProjectDataProvider and turns it into a Dorroro
 * topology using converters from the injected factory. If loading fails, the loader's error
 * message is returned as a failed result and no conversion is attempted.
 */
using Dorroro.Core.TopologyImporters.Domain;
using Velteza.Common.Base;
using Velteza.Common.ConverterPattern;
using Velteza.Common.ConverterPattern.Extensions;
using Velteza.Common.ConverterPattern.Interfaces;
using Velteza.Services.Interfaces;
using Velteza.Tia.CAx.DataProvider;
using Velteza.Tia.Openness.Interop.Domain;
using System.Threading;

namespace Dorroro.Core.TopologyImporters.TIA
{
    public class CAxTiaTopologyProvider : TopologyDataProvider
    {
        private readonly ICustomConvertersFactory convertersFactory;

        public CAxTiaTopologyProvider(ICustomConvertersFactory convertersFactory, IOptionsManagerV2 optionsManager) : base(optionsManager)
        {
            this.convertersFactory = convertersFactory;
            Key = "CAxDataProvider";
        }

        public override Result<Dorroro.Domain.Topology> GetTopology(string path, CancellationToken ct)
        {
            // The empty lambdas fill the loader's string and no-argument callbacks, so whatever
            // the loader reports through them is ignored.
            var result = new TiaCAxProjectDataProvider().Get(path, s => { }, () => { });
            if (result.IsSuccess)
            {
                // The factory is asked for converters on every call, not once in the constructor.
                var converters = this.convertersFactory.Create();
                return Result.Ok(result.Value.Convert<TiaProject, Dorroro.Domain.Topology>(converters));
            }

            return Result.Fail<Dorroro.Domain.Topology>(result.ErrorMessage);
        }
    }
}
