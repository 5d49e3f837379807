namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The kind of a diagnosis entry.
    /// </summary>
    public enum DiagnosticEntryType
    {
        Normal,
        Channel,
        ChannelDiagnosis,
        ExtChannelDiagnosis,
        QualifiedChannelDiagnosis,
        ManufacturerSpecificDiagnosis,
        ManSpecific,
        Extended,
        ExtendedMultiple,
        Qualified,
        Auxiliary
    }
}
