/*
 * Code-behind for the head heating expanded area; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ModulesInterop.ModuleTemplates.HeatingModule.Views
{
	public partial class HeadHeatingModuleExpandedArea : UserControl
	{
		public HeadHeatingModuleExpandedArea()
		{
			this.InitializeComponent();
		}
	}
}
