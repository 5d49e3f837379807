// Small stand-in replacement of the Prism library, written for this project.
using System.Windows.Markup;

// XAML names the region attached property as prism:RegionManager.RegionName with xmlns:prism="http://prismlibrary.com/".
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
