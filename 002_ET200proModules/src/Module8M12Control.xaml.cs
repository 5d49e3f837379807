/*
 * Code-behind adding no logic; constructing it only loads the elements declared in its XAML.
 */
using ModulesInterop;
using Dorroro.Domain;
using System.Windows;
using System.Windows.Controls;

namespace ET200proModules
{
    public partial class Module8M12Control
    {
        public Module8M12Control()
        {
            this.InitializeComponent();
        }
    }
}
