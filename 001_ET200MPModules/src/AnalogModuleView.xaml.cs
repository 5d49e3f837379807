/*
 * WPF view that exposes its DataContext through IModuleView, so code holding only the interface
 * can bind the analog view.
 */
using System.Windows.Controls;
using ModulesInterop;

namespace ET200MPModules
{
    public partial class AnalogModuleView : UserControl, IModuleView
    {
        public AnalogModuleView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The explicit implementation forwards to the control's own DataContext, so setting it
        /// feeds the XAML bindings.
        /// </summary>
        object IModuleView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
    }
}
