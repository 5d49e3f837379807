using System.Windows.Controls;

namespace ET200MPModules.Controls
{
    /// <summary>
    /// Interaction logic for UnknownModuleControl.xaml
    /// </summary>
    public partial class UnknownModuleControl : UserControl
    {
        public UnknownModuleControl()
        {
            // Loads the XAML so the front panel and its box paths exist.
            InitializeComponent();
        }
    }
}
