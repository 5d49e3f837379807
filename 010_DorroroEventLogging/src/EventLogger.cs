namespace Dorroro.EventLogging
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Threading;
	using FileHelpers;
	using Dorroro.EventLogging.Events;
	using Dorroro.EventLogging.Properties;
	using Dorroro.Utilities;
	using Velteza.Services.IO;
	using Velteza.Services.Options;

	/// <summary>
	/// Implements the IEventLogger interface.
	/// </summary>
	public class EventLogger : IEventLogger
	{
		#region Fields

		/// <summary>
		/// To be able to save in file.
		/// </summary>
		private string path;

		/// <summary>
		/// A dispatcher which runs within the main UI thread.
		/// </summary>
		private readonly Dispatcher dispatcher;

		/// <summary>
		/// This is needed so that it can actually be saved to the csv
		/// </summary>
		private readonly DelimitedFileEngine engine;

		/// <summary>
		/// Guards Events and LoggedEvents so that adding on the dispatcher thread and ClearEvents
		/// never interleave.
		/// </summary>
		private object eventsLock = new object();

		#endregion  // Fields

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="EventLogger"/> class.
		/// </summary>
		public EventLogger()
		{
			// The list separator of the configured system culture becomes the CSV delimiter;
			// without a culture-valued entry the current thread culture is used instead.
			var cultureInfo = GlobalPropertiesService.Instance.Properties["SystemCulture"] as CultureInfo;

			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.CurrentCulture;
			}

			// Setting the path first creates the logs directory, so later appends have a folder to
			// write into.
			this.SetFilePath(Path.Combine(DorroroPath.DorroroLogsPath, "eventlog.csv"));
			this.engine = new DelimitedFileEngine(typeof(LogEvent), Encoding.UTF8);
			// This delimiter overrides the tab declared on LogEvent, so the file matches what
			// spreadsheet tools expect for the culture.
			this.engine.Options.Delimiter = cultureInfo.TextInfo.ListSeparator;
			// Record errors are collected rather than thrown; ExportAll checks HasErrors
			// afterwards to surface them.
			this.engine.ErrorManager.ErrorMode = ErrorMode.SaveAndContinue;

			// Captures the dispatcher of the constructing thread, so the logger must be created on
			// the UI thread for bound collections to update safely.
			this.dispatcher = Dispatcher.CurrentDispatcher;
			this.Events = new ObservableCollection<EventBase>();
			this.LoggedEvents = new ObservableCollection<LogEvent>();
			// We need to be sure to reset the file.
			FileService.DeleteIfExists(this.path);
		}

		#endregion // Constructor

		#region Properties

		/// <summary>
		/// Gets the logged parameter-events.
		/// </summary>
		public ObservableCollection<EventBase> Events { get; private set; }

		/// <summary>
		/// Gets the logged logEvents.
		/// </summary>
		private ObservableCollection<LogEvent> LoggedEvents { get; set; }

		#endregion  // Properties

		#region Methods

		/// <summary>
		/// Logs an event.
		/// </summary>
		/// <param name="logEvent">The event to be logged.</param>
		public void LogEvent(EventBase logEvent)
		{
			// Callers may be on any thread; queuing onto the dispatcher keeps ObservableCollection
			// changes on its owning thread, and the call returns before the event is stored or
			// written.
			this.dispatcher.BeginInvoke(
				new Action(() =>
				{
					lock (eventsLock)
					{
						this.Events.Add(logEvent);
						// Each event is appended to the running log as soon as it is listed, so
						// the file and the list stay in the same order.
						this.ExportToFile(logEvent);
					}
				}),
				new object[] { });
		}

		/// <summary> Exports all the events in one time into a file, and the last one to the hardware </summary>
		/// <param name="fileName"> Name of the file. </param>
		/// <param name="events"> All the events to be exported. </param>
		/// <exception cref="Exception"> Thrown when the remove of the file is failed. </exception>
		public void ExportAll(string fileName, IList<EventBase> events)
		{
			// The target is removed first so the export always starts from an empty file; a failed
			// delete aborts before anything is written.
			var result = FileService.DeleteIfExists(fileName);

			if (result.IsFailure)
			{
				throw new Exception(string.Format(Resources.Msg_EventLogging_Exceptions_LoggingIOException_Message, fileName, result.IsFailure));
			}

			try
			{
				// Any write failure is rethrown with the file name and the system message, losing
				// the original exception type.
				this.engine.WriteFile(fileName, this.FormatOutput(events));
			}
			catch (Exception ioException)
			{
				throw new Exception(string.Format(Resources.Msg_EventLogging_Exceptions_LoggingException_Message, fileName, ioException.Message));
			}

			// In SaveAndContinue mode record errors do not throw, so this is the only place they
			// are reported.
			if (this.engine.ErrorManager.HasErrors)
			{
				throw new Exception(Resources.Msg_EventLogging_Events_Event_Logger_Engine_Error);
			}
		}

		/// <summary> Puts the the events in an applicable format. </summary>
		/// <param name="events"> The events. </param>
		/// <returns> All events formatted. </returns>
		private IEnumerable<LogEvent> FormatOutput(IList<EventBase> events)
		{
			var logEventList = new List<LogEvent>();
			// The first record carries localized column titles, acting as a header row since the
			// records have no header of their own.
			var logEventHeader = new LogEvent
				{
					GeneralSource = Resources.Msg_EventLogging_Events_IoCheckDeviceInfoControl_Slot,
					Source = Resources.Msg_EventLogging_Events_IoCheckDeviceInfoControl_Module,
					Description = Resources.Msg_EventLogging_Events_IoCheckDeviceInfoControl_Description,
					TimeStamp = Resources.Msg_EventLogging_Events_IoCheckDeviceInfoControl_TimeStamp
				};
			logEventList.Add(logEventHeader);

			// Converting through LogEvent applies the timestamp format and newline flattening to
			// every exported row.
			var logEvents = events.Select(x => new LogEvent(x)).ToList();

			foreach (var logEvent in logEvents)
			{
				logEventHeader = new LogEvent
				{
					GeneralSource = logEvent.GeneralSource,
					Source = logEvent.Source,
					Description = logEvent.Description,
					TimeStamp = logEvent.TimeStamp
				};
				logEventList.Add(logEventHeader);
			}

			return logEventList;
		}

		/// <summary>
		/// Clears the events.
		/// </summary>
		public void ClearEvents()
		{
			// Clears both lists under the lock so a queued LogEvent cannot add between the two
			// clears.
			lock (eventsLock)
			{
				this.Events.Clear();
				this.LoggedEvents.Clear();
			}
		}

		/// <summary> Sets the path where the events will be logged. </summary>
		/// <param name="fileName"> Name of the file where the events will be logged. </param>
		public void SetFilePath(string fileName)
		{
			this.path = fileName;

			// A null or empty path skips directory creation; GetDirectoryName would not yield a
			// usable folder there.
			if (!string.IsNullOrEmpty(this.path))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(this.path));
			}
		}

		/// <param name="logEventBase"> The eventBase to write in the predefined file. </param>
		private void ExportToFile(EventBase logEventBase)
		{
			// Must run on the dispatcher thread under eventsLock, as called from LogEvent.
			var logEvent = new LogEvent(logEventBase);
			this.LoggedEvents.Add(logEvent);
			this.engine.AppendToFile(this.path, logEvent);
		}

		#endregion // Methods
	}
}
