/*
 * Holds an I/O checker module, one selected view and a bindable list of views for it. The
 * constructor starts with an empty list, so the selected view is not listed unless it is passed to
 * AddView.
 */
using ModulesInterop;
using Velteza.Common.ViewModels;
using System.Collections.ObjectModel;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ModuleViewsViewModel : ViewModelBase
    {
        IoCheckerModule module;
        public IoCheckerModule Module
        {
            get { return module; }
            set
            {
                module = value;
                OnPropertyChanged("Module");
            }
        }

        IModuleView selectedView;
        public IModuleView SelectedView
        {
            get { return selectedView; }
            set
            {
                selectedView = value;
                OnPropertyChanged("SelectedView");
            }
        }

        ObservableCollection<IModuleView> views;
        public ObservableCollection<IModuleView> Views
        {
            get { return views; }
            set
            {
                views = value;
                OnPropertyChanged("Views");
            }
        }

        public ModuleViewsViewModel(IoCheckerModule module, IModuleView selectedView)
        {
            Module = module;
            SelectedView = selectedView;
            Views = new ObservableCollection<IModuleView>();
        }

        public void AddView(IModuleView view)
        {
            // A view whose DataContext is null or not an IModuleViewModelContainer is dropped
            // silently. Duplicates are not checked, so adding the same view twice lists it twice.
            var vm = view.DataContext as IModuleViewModelContainer;

            if (vm != null)
            {
                Views.Add(view);
            }
        }
    }
}
