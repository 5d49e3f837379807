/*
 * Code-behind for the device details view, where each handler passes UI events on to the
 * DeviceDetailsViewModel held in DataContext. Focus changes inside a module's template select or
 * deselect the ListViewItem that contains it. Expanding a module loads its IM data once, and the
 * IO link opens the IO check for the selected device.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Dorroro.Domain;
using Dorroro.Gui.Common.WpfControls.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.Views
{
    /// <summary>
    /// Interaction logic for DeviceDetails.xaml
    /// </summary>
    public partial class DeviceDetails
    {
        public DeviceDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when DataContext is not a DeviceDetailsViewModel.
        /// </summary>
        private void IoLinkHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var vm = DataContext as DeviceDetailsViewModel;
            vm?.ShowIOCheck(vm.SelectedDevice);
        }

        private void ContentPresenter_GotFocus(object sender, RoutedEventArgs e)
        {
            SetModuleSelection(sender, true);
        }

        private void ContentPresenter_LostFocus(object sender, RoutedEventArgs e)
        {
            SetModuleSelection(sender, false);
        }

        /// <summary>
        /// Climbs the visual tree from the focused element to the nearest ListViewItem, so that
        /// focus anywhere inside a module's template marks that module's row as selected.
        /// </summary>
        private static void SetModuleSelection(object sender, bool isSelected)
        {
            DependencyObject parent = VisualTreeHelper.GetParent((UIElement)sender);
            
            while (!(parent is ListViewItem))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var item = (ListViewItem)parent;
                item.IsSelected = isSelected;
            }
        }

        /// <summary>
        /// Loads IM data lazily: the view model is asked only on the first expansion, while the
        /// module's IMRecord is still null.
        /// </summary>
        private void Module_Expanded(object sender, RoutedEventArgs e)
        {
            var expand = sender as Expander;
            if (expand == null)
            {
                return;
            }
            var imModule = expand.DataContext as IModule;
            if (imModule.IMRecord != null)
            {
                return;
            }
            var vm = DataContext as DeviceDetailsViewModel;
            vm?.LoadModuleIm(imModule);
        }
    }
}
