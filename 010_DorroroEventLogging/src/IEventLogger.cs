namespace Dorroro.EventLogging
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Dorroro.EventLogging.Events;

	/// <summary>
	/// Events are added asynchronously, so Events may lag behind calls to LogEvent.
	/// </summary>
	public interface IEventLogger
	{
		/// <summary>
		/// Gets the logged events.
		/// </summary>
		ObservableCollection<EventBase> Events { get; }

		/// <summary>
		/// To save the path of the file.
		/// </summary>
		/// <param name="fileName"> Name of the file. </param>
		void SetFilePath(string fileName);

		/// <param name="logEvent"> Log an event. </param>
		void LogEvent(EventBase logEvent);

		/// <summary> Exports all the events in one time into a file, and the last one to the hardware. </summary>
		/// <param name="fileName"> Name of the file. </param>
		/// <param name="events"> All the events to be exported. </param>
		void ExportAll(string fileName, IList<EventBase> events);

		/// <summary>
		/// Clear all events.
		/// </summary>
		void ClearEvents();
	}
}
