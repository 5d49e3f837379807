/*
 * Code-behind for a user control whose constructor only loads its markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dorroro.Gui.Common.SharedResources.Icons
{
    public partial class IconsPreview : UserControl
    {
        public IconsPreview()
        {
            InitializeComponent();
        }
    }
}
