using System.Windows.Controls;

namespace Dorroro.Gui.Common.Styles
{
    /// <summary>
    /// Interaction logic for Tests.xaml
    /// </summary>
    public partial class Tests : UserControl
    {
        /// <summary>
        /// Only loads the markup, which declares no content.
        /// </summary>
        public Tests()
        {
            InitializeComponent();
        }


    }
}
