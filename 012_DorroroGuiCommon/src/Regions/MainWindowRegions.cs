namespace Dorroro.Gui.Common.Regions
{
   /// <summary>
   /// Represents a collection of content regions in the main view.
   /// </summary>
   public static class MainWindowRegions
   {
      /// <summary>
      /// Represents the main workspace region.
      /// </summary>
      public static readonly string WorkspaceRegion = "WorkspaceRegion";

      /// <summary>
      /// Represents the region for status indicators.
      /// </summary>
      public static readonly string IndicatorRegion = "NotificationRegion";

      /// <summary>
      /// Represents the region for navigation toolbar items.
      /// </summary>
      public static readonly string NavigationToolbarRegion = "NavigationToolbarRegion";

      /// <summary>
      /// Represents the region for the primary toolbar at the top of the window.
      /// </summary>
      public static readonly string TopToolbarRegion = "TopToolbarRegion";

      /// <summary>
      /// Represents the region for toolbar items at the bottom of the window.
      /// </summary>
      public static readonly string BottomToolbarRegion = "BottomToolbarRegion";

      /// <summary>
      /// Represents the region for secondary toolbar items that appear above the <see cref="TopToolbarRegion"/> region.
      /// </summary>
      public static readonly string TopSecondaryToolbarRegion = "TopSecondaryToolbarRegion";

      /// <summary>
      /// Represents the region for the description view
      /// </summary>
      public static readonly string ModuleDescriptionRegion = "AboutDorroroModuleDescriptionRegion";

      /// <summary>
      /// Represents the region for the Comm-Module promotion
      /// </summary>
      public static readonly string DorroroPromotionRegion = "DorroroPromotionRegion";

      /// <summary>
      /// Represents the region for the Comm-Module promotion
      /// </summary>
      public static readonly string DorroroPromotionDialogRegion = "DorroroPromotionDialogRegion";

      /// <summary>
      /// Represents the region for the ProfiEnergy ContextMenu
      /// </summary>
      public static readonly string ProfiEnergyContextMenuRegion = "ProfiEnergyContextMenuRegion";

     /// <summary>
     /// Represents the region for submodule versions
     /// </summary>
     public static readonly string ModuleVersionRegion = "DorroroModuleVersionRegion";

     /// <summary>
     /// Region names are matched as plain strings by Prism's region manager, so this value must
     /// equal the name used where the region is hosted and where views are registered into it.
     /// These fields are static readonly, not const, so they cannot appear in attribute arguments
     /// or switch labels.
     /// </summary>
     public static readonly string HomeModuleDescriptionRegion = "HomeModuleDescriptionRegion";

     /// <summary>
     /// Represents the search area
     /// </summary>
     public static readonly string SearchRegion = "SearchRegion";

     /// <summary>
     /// Represents the help area
     /// </summary>
     public static readonly string HelpRegion = "HelpRegion";

     /// <summary>
     /// Represents the home button
     /// </summary>
     public static readonly string HomeRegion = "HomeRegion";

     /// <summary>
     /// Represents the about toolbar button
     /// </summary>
     public static readonly string AboutToolbarRegion = "AboutToolbarRegion";

     /// <summary>
     /// Represents the notification indicator region
     /// </summary>
     public static readonly string NotificationRegion = "NotificationRegion";

     /// <summary>
     /// NotificationRegion and IndicatorRegion hold the same string, so both names address one
     /// region. Giving either field its own value separates them for every caller that uses that
     /// field.
     /// </summary>
     public static readonly string ModuleNavigationRegion = "ModuleNavigationRegion";
   }
}
