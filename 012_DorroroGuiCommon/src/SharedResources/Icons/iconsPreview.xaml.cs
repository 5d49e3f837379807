using System.Windows.Controls;
using JetBrains.Annotations;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.SharedResources.Icons
{
    /// <summary>
    /// Interaction logic for IconsPreview.xaml
    /// </summary>
    public partial class IconsPreview : UserControl
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        [UsedImplicitly]
        public IconsPreview()
        {
            // Loads the XAML. Until it runs, the DeviceImage field is null and nothing is shown.
            InitializeComponent();
        }
    }
}
