namespace Velteza.Tia.Openness.Interop.Enums
{
    /// <summary>
    /// None is 0 and is the default when the attribute is missing.
    /// </summary>
    public enum ModuleClassificationEnum
    {
        None,
        CPU,
        HM
    }
}
