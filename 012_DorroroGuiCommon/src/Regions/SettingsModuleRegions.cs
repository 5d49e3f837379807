namespace Dorroro.Gui.Common.Regions
{
   /// <summary>
   /// Represents a collection of content regions in the Settings module's view.
   /// </summary>
   public static class SettingsModuleRegions
   {
      /// <summary>
      /// Represents the region for the group of controls that displays navigation tools.
      /// </summary>
      public static readonly string NavigationRegion = "SettingsNavigatorRegion";

      /// <summary>
      /// Represents an individual section in the Settings module.
      /// </summary>
      public static readonly string SettingsWorkspaceRegion = "SettingsSectionRegion";
   }
}
