namespace Velteza.Gsdml.Domain.Interfaces
{
    /// <summary>
    /// The PROFIsafe parameter record (F-parameters) of a submodule.
    /// </summary>
    public interface IGsdmlModuleFConfigurationRecord
    {
        string Name { get; set; }

        bool IsVirtual { get; set; }

        /// <summary>
        /// Index and TransferSequence are ushort here, while the plain parameter record uses int.
        /// </summary>
        ushort Index { get; set; }

        ushort TransferSequence { get; set; }

        ushort FParamDescCrc { get; set; }

        string FSupportedParameters { get; set; }

        bool ChangeableWithBump { get; set; }

        /// <summary>
        /// Each F-parameter is a full parameter, with its own offsets, value, default, bounds and
        /// allowed values.
        /// </summary>
        IGsdmlModuleParameter Flag1 { get; set; }

        IGsdmlModuleParameter Flag2 { get; set; }

        IGsdmlModuleParameter FCheckiPar { get; set; }

        IGsdmlModuleParameter FSil { get; set; }

        IGsdmlModuleParameter FCrcLength { get; set; }

        IGsdmlModuleParameter FCrcSeed { get; set; }

        IGsdmlModuleParameter FPassivation { get; set; }

        IGsdmlModuleParameter FBlockId { get; set; }

        IGsdmlModuleParameter FParVersion { get; set; }

        IGsdmlModuleParameter FSourceAdd { get; set; }

        IGsdmlModuleParameter FDestAdd { get; set; }

        IGsdmlModuleParameter FWdTime { get; set; }

        IGsdmlModuleParameter FWdTime2 { get; set; }

        IGsdmlModuleParameter FiParCrc { get; set; }

        IGsdmlModuleParameter FParCrc { get; set; }
    }
}
