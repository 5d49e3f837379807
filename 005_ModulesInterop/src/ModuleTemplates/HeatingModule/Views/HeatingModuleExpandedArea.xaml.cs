/*
 * Code-behind for the heating module expanded area; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ModulesInterop.ModuleTemplates.HeatingModule.Views
{
	public partial class HeatingModuleExpandedArea : UserControl
	{
		public HeatingModuleExpandedArea()
		{
			this.InitializeComponent();
		}
	}
}
