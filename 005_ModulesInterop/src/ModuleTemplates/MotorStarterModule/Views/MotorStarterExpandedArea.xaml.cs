/*
 * Code-behind for a user control whose layout is defined in XAML. The constructor only loads that
 * markup.
 */
using System.Windows.Controls;
namespace ModulesInterop.ModuleTemplates.MotorStarterModule.Views
{
    /// <summary>
    ///     Interaction logic for MotorStarterExpandedArea.xaml
    /// </summary>
    public partial class MotorStarterExpandedArea : UserControl
    {
        public MotorStarterExpandedArea()
        {
            InitializeComponent();
        }
    }
}
