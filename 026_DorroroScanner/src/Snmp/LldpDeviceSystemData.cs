/*
 * Pairs one LLDP local-system record with one remote-system record; the constructor only stores
 * both, and either can be replaced later through its setter.
 */
namespace Dorroro.Scanner.Snmp
{
    #region Using directives


    #endregion

    public class LldpDeviceSystemData
    {
        public LldpDeviceSystemData(LldpLocalSystemData localSystemData, LldpRemoteSystemData remoteSystemData)
        {
            this.LocalSystemData = localSystemData;
            this.RemoteSystemData = remoteSystemData;
        }            

        public LldpLocalSystemData LocalSystemData { get; set; }
        public LldpRemoteSystemData RemoteSystemData { get; set; }
    }
}
