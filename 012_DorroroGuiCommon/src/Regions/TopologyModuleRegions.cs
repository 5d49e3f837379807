namespace Dorroro.Gui.Common.Regions
{
   /// <summary>
   /// Represents a collection of content regions in the Topology module's view.
   /// </summary>
   public static class TopologyModuleRegions
   {
      /// <summary>
      /// Represents the first toolbar region located at the top of the Topology module.
      /// </summary>
      public static readonly string TopToolbarRegion = "NavigatorRegion";
   }
}
