/*
 * Tracks one LLDP remote point with a timer that starts in the constructor. If the timer runs out
 * before ResetTimer or StopTimer is called, the elapsed handler stops it and raises TimerElapsed,
 * unless the entry has been flagged Removed.
 */
#region Using Directives

using System;
using Dorroro.Scanner.Infrastructure;
using Velteza.Scanner.Domain.Interfaces;

#endregion

namespace Dorroro.Scanner.DataStructures
{
	public class LldpTableEntry : DataTableEntry, IDisposable
	{
		#region Local Properties

		public IScannerRemotePoint RemotePoint { get; set; }

		#endregion

		#region Private Fields

		private readonly ScannerTimer lldpTimer;

		#endregion

		#region Construction

		public LldpTableEntry(IScannerRemotePoint remotePoint, int secondsLimit, Action<Exception> logException)
		  {
			RemotePoint = remotePoint;
			// The limit is given in seconds and converted to milliseconds; for example, 120
			// becomes 120000.
			lldpTimer = new ScannerTimer((secondsLimit) * 1000, LldpTimer_Elapsed, logException);
			lldpTimer.Start();
		}

		#endregion

		#region Events

		public event EventHandler<EventArgs> TimerElapsed;

		#endregion

		#region Public Methods

		public void ResetTimer()
		{
			lldpTimer.Reset();
		}

		public void StopTimer()
		{
			lldpTimer.Stop();
		}

		#endregion

		#region Private Methods

		private void LldpTimer_Elapsed()
		{
			StopTimer();

			// An entry already flagged Removed expires silently, so no event is raised for it.
			if (!Removed)
			{
				TimerElapsed?.Invoke(this, new EventArgs());
			}
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				lldpTimer?.Dispose();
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
