namespace Dorroro.Common.Interfaces
{
    using Velteza.Common.Base;

    /// <summary>
    /// The PG/PC package settings of the central IO read-out of controllers; the PG/PC checker is resolved for this type.
    /// </summary>
    public interface ICentralIoPgPcUtilities : IPgPcCheckerUtilities
    {
    }
}
