/*
 * WPF application class whose constructor loads the markup of its App.xaml through
 * InitializeComponent.
 */
using System.Windows;


namespace Dorroro.Themes
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }
    }
}
