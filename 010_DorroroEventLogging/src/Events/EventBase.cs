namespace Dorroro.EventLogging.Events
{
	using System;

	/// <summary>
	/// Basic class for all other event-types.
	/// </summary>
	public class EventBase
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="EventBase"/> class.
		/// </summary>
		public EventBase()
		{
			// Local time at creation, not when the dispatcher later writes it, is what the log
			// shows.
			this.TimeStamp = DateTime.Now;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="EventBase"/> class.
		/// </summary>
		/// <param name="source">
		/// The source of the event.
		/// </param>
		/// <param name="description">
		/// The description.
		/// </param>
		/// <param name="type">
		/// The type of event.
		/// </param>
		public EventBase(string source, string description, EventType type)
		{
			// Constructor chaining ensures every event gets a creation timestamp.
			this.TimeStamp = DateTime.Now;
			this.Source = source;
			this.Description = description;
			this.Type = type;
		}

		/// <summary>
		///  Initializes a new instance of the <see cref="EventBase"/> class.
		/// </summary>
		/// <param name="generalSource"> The general source. </param>
		/// <param name="source"> The source of the event. </param>
		/// <param name="description"> The description. </param>
		/// <param name="type"> The type of event. </param>
		public EventBase(string generalSource, string source, string description, EventType type)
			: this(source, description, type)
		{
			// Set last, after the chained constructor has filled source, description and type.
			this.GeneralSource = generalSource;
		}

		#endregion // Constructor

		#region Properties ao

		/// <summary>
		/// Gets or sets the general source.
		/// </summary>
		/// <value>
		/// The general source.
		/// </value>
		public string GeneralSource { get; set; }

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>
		/// The source.
		/// </value>
		public string Source { get; set; }

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>
		/// The description.
		/// </value>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		public EventType Type { get; set; }

		/// <summary>
		/// Gets or sets the time stamp.
		/// </summary>
		/// <value>
		/// The time stamp.
		/// </value>
		public DateTime TimeStamp { get; set; }

		#endregion // Properties
	}
}
