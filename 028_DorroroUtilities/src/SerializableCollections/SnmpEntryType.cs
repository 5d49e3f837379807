/*
 * Lists the interpretation hints an OidEntry can carry for its value.
 */
namespace Dorroro.Utilities.SerializableCollections
{
	public enum SnmpEntryType
	{
		Standard,
		IpAddress,
		MacAddress,
		Bitmask
	}
}
