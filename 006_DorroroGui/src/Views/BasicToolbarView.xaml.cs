namespace Dorroro.Gui.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// The top toolbar of the screens that have no tools of their own (home, about, licence).
    /// </summary>
    public partial class BasicToolbarView : UserControl
    {
        public BasicToolbarView()
        {
            this.InitializeComponent();
        }
    }
}
