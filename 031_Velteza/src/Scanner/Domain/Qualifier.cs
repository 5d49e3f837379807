namespace Velteza.Scanner.Domain
{
    /// <summary>
    /// The qualifier of a diagnosis entry.
    /// </summary>
    public enum Qualifier
    {
        None,
        Incoming,
        NotSupported,
        Cb0Qc1,
        Cb0Qc2,
        Cb1Qc1
    }
}
