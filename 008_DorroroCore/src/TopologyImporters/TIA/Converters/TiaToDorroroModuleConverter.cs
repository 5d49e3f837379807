namespace Dorroro.Core.TopologyImporters.TIA.Converters
{
    using System;
    using Dorroro.Domain;
    using Velteza.Common.ConverterPattern;
    using Velteza.Tia.Openness.Interop.Domain.HW;

    /// <summary>
    /// Converts a TIA module into a module at its position, with its order number and firmware in
    /// its I&amp;M data.
    /// </summary>
    internal class TiaToDorroroModuleConverter : CustomConverter<TiaModule, Module>
    {
        public override Module Convert(TiaModule tiaModule, Action<string> setMessage = null, Action cancelConversion = null)
        {
            var module = new Module
            {
                ModuleName = tiaModule.Name,
                ModuleDesc = tiaModule.TypeName ?? string.Empty,
                ModuleIndex = tiaModule.PositionNumber,
                OrderNumber = tiaModule.OrderNumber ?? string.Empty
            };

            module.IMRecord = new IMData
            {
                OrderID = module.OrderNumber,
                SoftwareRevision = tiaModule.FirmwareVersion ?? string.Empty
            };

            return module;
        }
    }
}
