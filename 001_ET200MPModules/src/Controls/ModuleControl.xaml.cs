/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ET200MPModules.Controls
{
    public partial class ModuleControl : UserControl
    {
        public ModuleControl()
        {
            InitializeComponent();
        }
    }
}
