/*
 * Code-behind whose only work is building the control's XAML-declared elements when constructed.
 */
using ModulesInterop;
using Dorroro.Domain;
using System.Windows;
using System.Windows.Controls;

namespace ET200proModules
{
    public partial class Module4M12Control
    {
        public Module4M12Control()
        {
            this.InitializeComponent();
        }
    }
}
