/*
 * Holds the name string of the region hosting the comparison topology control.
 */
namespace Dorroro.Gui.Modules.ComparisonModule
{
	public static class ComparisonRegions
	{
		public static readonly string ComparisonRegion = "ComparisonRegion";
	}
}
