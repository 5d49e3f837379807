/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ET200MPModules
{
    public partial class HeadModuleControl : UserControl
    {
        public HeadModuleControl()
        {
            InitializeComponent();
        }
    }
}
