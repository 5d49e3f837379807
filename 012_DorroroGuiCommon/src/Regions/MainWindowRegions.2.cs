/*
 * Names the regions of the main window shell that views are placed into. Each name is a static
 * readonly string, not a const, so other assemblies read the value at run time instead of
 * compiling it into their own code. A view reaches a region only when the string it uses matches
 * that region's name exactly.
 */
namespace Dorroro.Gui.Common.Regions
{
    /// <summary>
    /// Contains regions the MainWindow registers views in.
    /// </summary>
    public static class MainWindowRegions
    {
        /// <summary>
        /// The shell's *workspace* region.
        /// </summary>
        public static readonly string WorkspaceRegion = "WorkspaceRegion";

        /// <summary>
        /// The shell's *indicators* region.
        /// </summary>
        public static readonly string IndicatorRegion = "NotificationRegion";

        public static readonly string NavigationToolbarRegion = "NavigationToolbarRegion";

        public static readonly string TopToolbarRegion = "TopToolbarRegion";

        public static readonly string BottomToolbarRegion = "BottomToolbarRegion";

        public static readonly string TopSecondaryToolbarRegion = "TopSecondaryToolbarRegion";

        public static readonly string ModuleDescriptionRegion = "AboutDorroroModuleDescriptionRegion";

        public static readonly string ModuleVersionRegion = "DorroroModuleVersionRegion";

        public static readonly string HomeModuleDescriptionRegion = "HomeModuleDescriptionRegion";

        public static readonly string SearchRegion = "SearchRegion";

        public static readonly string HelpRegion = "HelpRegion";

        public static readonly string HomeRegion = "HomeRegion";

        public static readonly string AboutToolbarRegion = "AboutToolbarRegion";

        /// <summary>
        /// Holds the same string as IndicatorRegion, so either field addresses one and the same
        /// region.
        /// </summary>
        public static readonly string NotificationRegion = "NotificationRegion";
    }
}
