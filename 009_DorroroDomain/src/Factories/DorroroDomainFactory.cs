/*
 * Returns the inherited CreateInterface result cast to IPnInterface; the cast throws
 * InvalidCastException for any other object type.
 */
using Velteza.Common.Extensions;

namespace Dorroro.Domain.Factories
{
    public class DorroroDomainFactory : ScannerTopologyFactory, IDorroroDomainFactory
    {
        #region IDorroroDomainFactory

        public IPnInterface CreateIPnInterface()
        {
            return (IPnInterface)CreateInterface();
        }
        #endregion // IDorroroDomainFactory

    }
}
