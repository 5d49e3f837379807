/*
 * Finds a pending DCP request entry by transaction id, by destination MAC or by callback. Each
 * lookup copies the entries to a list while holding CollectionLock and takes the first match, and
 * the return value reports whether an entry was found.
 */
using System.Linq;
using Velteza.Scanner.Domain;
using Velteza.Scanner.Domain.Interfaces;

namespace Dorroro.Scanner.DataStructures
{
	public class DcpIdentRequestTable : DataTable<DcpIdentRequestTableEntry>
	{
		public bool TryGetDcpEntry(uint xid, out DcpIdentRequestTableEntry entry)
		{
			lock (CollectionLock)
			{
				// An entry matches if either its Get/Set request or its Identify request carries
				// the xid; a null section is skipped rather than treated as an error.
				entry =
					Entries.ToList()
						.FirstOrDefault(
							p =>
								p.Request.Ethernet.Pn.DcpGetSet != null && p.Request.Ethernet.Pn.DcpGetSet.Xid == xid ||
								p.Request.Ethernet.Pn.DcpIdentReq != null && p.Request.Ethernet.Pn.DcpIdentReq.Xid == xid);
			}
			return (entry != null);
		}

		public bool TryGetEntryByDevice(IScannerDevice device, out DcpIdentRequestTableEntry entry)
		{
			lock (CollectionLock)
			{
				entry = Entries.ToList().FirstOrDefault(p => p.Request.Ethernet.Destination.ToString() == device.ChassisId);
			}
			return (entry != null);
		}

		public bool TryGetCallbackEntry(DcpIdentCallback callback, out DcpIdentRequestTableEntry entry)
		{
			lock (CollectionLock)
			{
				entry = Entries.ToList().FirstOrDefault(p => p.Callback == callback);
			}
			return (entry != null);
		}
	}
}
