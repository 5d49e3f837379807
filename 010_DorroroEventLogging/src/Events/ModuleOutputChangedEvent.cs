namespace Dorroro.EventLogging.Events
{
	using Dorroro.Domain;

	/// <summary>
	/// Base for module I/O events: the module name becomes Source and the passed source becomes
	/// GeneralSource.
	/// </summary>
	public class ModuleOutputChangedEvent : EventBase
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="ModuleOutputChangedEvent"/> class.
		/// </summary>
		/// <param name="device">
		/// The device.
		/// </param>
		/// <param name="module">
		/// The module to be changed.
		/// </param>
		/// <param name="source">
		/// The source of the event.
		/// </param>
		/// <param name="description">
		/// The description.
		/// </param>
		/// <param name="type">
		/// The type of event.
		/// </param>
		public ModuleOutputChangedEvent(IDevice device, IModule module, string source, string description, EventType type)
			: base(source, module.ModuleName, description, type)
		{
			// Both references are stored as given; ModuleName was already read from the module, so
			// it must not be null.
			this.Device = device;
			this.Module = module;
		}

		#endregion // Constructor

		#region Properties

		/// <summary>
		/// Gets or sets the device.
		/// </summary>
		/// <value>
		/// The device.
		/// </value>
		public IDevice Device { get; set; }

		/// <summary>
		/// Gets or sets the module.
		/// </summary>
		/// <value>
		/// The module which was changed.
		/// </value>
		public IModule Module { get; set; }

		#endregion // Properties ao

		#region Methods

		/// <summary> Processes the name of the symbolic. </summary>
		/// <param name="symbolicName"> Name of the symbolic. </param>
		/// <param name="index"> The index. </param>
		/// <returns> String, which is modified name-string </returns>
		public static string ProcessSymbolicName(string symbolicName, string index)
		{
			// Without a symbolic name the index alone is shown; otherwise "name (index)", e.g.
			// "Valve (b.3)".
			return string.IsNullOrEmpty(symbolicName) ? index : symbolicName + " (" + index + ")";
		}

		#endregion // Methods
	}
}
