/*
 * Code-behind for a WPF user control whose layout is defined in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace ET200proModules
{
    /// <summary>
    /// Headmodule
    /// </summary>
    public partial class Im1543HeadModuleControl : UserControl
    {
        public Im1543HeadModuleControl()
        {
            // Loads the XAML-defined content; named elements in the markup are unset until this
            // runs.
            InitializeComponent();
        }
    }
}
