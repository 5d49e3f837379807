using System.Windows;
using System.Windows.Controls;
using Dorroro.Gsdml;


namespace ET200proModules
{
    /// <summary>
    /// Provides a ModulePmeControl
    /// </summary>
    public partial class ModulePmeControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ModulePmeControl()
        {
            // Loads the power module layout from XAML; skipping it leaves an empty control with
            // null named elements.
            InitializeComponent();
        }
    }
}
