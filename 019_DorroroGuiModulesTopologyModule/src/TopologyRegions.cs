namespace Dorroro.Gui.Modules.TopologyModule
{
	/// <summary>
	/// Defines regions that reside within the scope of the topology module.
	/// </summary>
	#region static class TopologyRegions
	public static class TopologyRegions
	{
		/// <summary>
		/// The workspace XAML binds its region name to this field, so the string must stay unique
		/// among region names.
		/// </summary>
		public static readonly string TopologyRegion = "TopologyRegion";
	}
	#endregion // static class TopologyRegions
}
