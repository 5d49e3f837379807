/*
 * Makes a one-shot timer from System.Timers.Timer: each elapse stops it before running the action,
 * and any exception the action throws goes to the handler, or is dropped if none was given.
 */
using System;
using System.Timers;

namespace Dorroro.Scanner.Infrastructure
{
	public class ScannerTimer : Timer
	{
		private Action elapsedAction;
		private Action<Exception> exceptionHandler;

		public ScannerTimer(int milliseconds, Action elapsedAction, Action<Exception> exceptionHandler)
		{
			Interval = milliseconds;
			Elapsed += ScannerTimer_Elapsed;
			this.elapsedAction = elapsedAction;
			this.exceptionHandler = exceptionHandler;
		}

		void ScannerTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			Stop();
			try
			{
				elapsedAction?.Invoke();
			}
			catch (Exception ex)
			{
				exceptionHandler?.Invoke(ex);
			}
			
		}

		public void SetTimer(int milliseconds)
		{
			Interval = Math.Max(milliseconds, 1);
		}

		public new void Start()
		{
			Enabled = true;
		}

		public new void Stop()
		{
			Enabled = false;
		}

		public void Reset()
		{
			// Turning Enabled off and on restarts the countdown from the full interval.
			Enabled = false;
			Enabled = true;
		}

		public new void Dispose()
		{
			Stop();
			Elapsed -= ScannerTimer_Elapsed;
			base.Dispose();
		}
	}
}
