/*
 * Holds one pending SNMP GetNext request, with its packet and message, and starts a 3000 ms timer
 * in either constructor. If StopTimer is not called first, the timer stops itself and raises
 * TimerElapsed, unless the entry has been flagged Removed.
 */
#region Using Directives

using System;
using Lextm.SharpSnmpLib.Messaging;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain;
using PcapDotNet.Packets;

#endregion

namespace Dorroro.Scanner.DataStructures
{
	public class SnmpRequestTableEntry : DataTableEntry, IDisposable
	{
		#region Local Properties

		private readonly ScannerTimer snmpTimer;

		public Packet RequestPacket { get; set; }
		public GetNextRequestMessage RequestMessage { get; set; }
		public SnmpCallback Callback { get; set; }
		public bool IsSubtree { get; set; }
		public string OidPrefix { get; set; }

		#endregion

		#region Construction

		public SnmpRequestTableEntry(Packet packet, GetNextRequestMessage message, Action<Exception> logException)
		{
			RequestPacket = packet;
			RequestMessage = message;
			snmpTimer = new ScannerTimer(3000, SnmpTimer_Elapsed, logException);
			snmpTimer.Start();
		}

		/// <summary>
		/// This constructor also stores the callback, OID prefix and subtree flag; the shorter
		/// constructor leaves them at their defaults.
		/// </summary>
		public SnmpRequestTableEntry(Packet packet, GetNextRequestMessage message, SnmpCallback callback, string oidPrefix, bool isSubTree, Action<Exception> logException)
		{
			IsSubtree = isSubTree;
			OidPrefix = oidPrefix;
			RequestPacket = packet;
			RequestMessage = message;
			Callback = callback;
			snmpTimer = new ScannerTimer(3000, SnmpTimer_Elapsed, logException);
			snmpTimer.Start();
		}

		#endregion

		#region Events

		public event EventHandler<EventArgs> TimerElapsed;

		#endregion

		#region Public Methods

		public void StopTimer()
		{
			// snmpTimer is readonly and set in both constructors, so it is always present here.
			snmpTimer.Stop();
		}

		#endregion

		#region Private Methods

		private void SnmpTimer_Elapsed()
		{
			StopTimer();

			// An entry already flagged Removed times out silently, and no event is raised for it.
			if (!Removed)
			{
				TimerElapsed?.Invoke(this, new EventArgs());
			}
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				snmpTimer?.Dispose();
			}
		}

		public void Dispose()
		{
			// Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
