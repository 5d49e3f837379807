namespace Dorroro.EventLogging
{
	using FileHelpers;
	using Dorroro.EventLogging.Events;

	/// <summary>
	/// Field order here fixes the column order of every written row: general source, source,
	/// description, timestamp.
	/// </summary>
	[DelimitedRecord("\t")]
	public class LogEvent
	{
		/// <summary> Initializes a new instance of the <see cref="LogEvent"/> class. </summary>
		public LogEvent()
		{
		}

		/// <summary> Initializes a new instance of the <see cref="LogEvent"/> class. </summary>
		/// <param name="logEvent"> The log event. </param>
		public LogEvent(EventBase logEvent)
		{
			// Uses the local time from EventBase with a sortable 24-hour pattern, e.g. 2 pm
			// becomes "14:00:00".
			this.TimeStamp = logEvent.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss");
			this.GeneralSource = logEvent.GeneralSource;
			this.Source = logEvent.Source;
			// Line feeds are replaced by spaces so one event never spans several rows.
			this.Description = logEvent.Description.Replace("\n", " ");
		}

		/// <summary> Gets or sets the general source. </summary>
		/// <value> The general source. </value>
		public string GeneralSource { get; set; }

		/// <summary> Gets or sets the source. </summary>
		/// <value> The source. </value>
		public string Source { get; set; }

		/// <summary> Gets or sets the description. </summary>
		/// <value> The description. </value>
		public string Description { get; set; }

		/// <summary> Gets or sets the timestamp. </summary>
		/// <value> The timestamp. </value>
		public string TimeStamp { get; set; }
	}
}
