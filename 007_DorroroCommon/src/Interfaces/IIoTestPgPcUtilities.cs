namespace Dorroro.Common.Interfaces
{
    using Velteza.Common.Base;

    /// <summary>
    /// The PG/PC package settings and dialogs of the IO check; the PG/PC checker is resolved for this type.
    /// </summary>
    public interface IIoTestPgPcUtilities : IPgPcCheckerUtilities
    {
    }
}
