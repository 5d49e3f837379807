/*
 * A view model that holds a localized Title and a list of TranslationData items, and announces
 * each assignment through OnPropertyChanged.
 */
using System.Collections.ObjectModel;
using Velteza.Common.ViewModels;
using Velteza.UI.Common.Localization;

namespace Dorroro.Gui.Common.Controls
{
    public class DescriptionViewModel : ViewModelBase
    {
        private TranslationData title;
        private ObservableCollection<TranslationData> items;

        public DescriptionViewModel()
        {
            // Items starts as an empty collection, so bindings never see null before the first
            // assignment.
            Items = new ObservableCollection<TranslationData>();
        }

        public TranslationData Title
        {
            get { return title; }
            set
            {
                title = value;
                // Notification is raised on every assignment, even when the value is unchanged.
                // The string must match the property name for bound views to refresh.
                OnPropertyChanged("Title");
            }
        }

        public ObservableCollection<TranslationData> Items
        {
            get { return items; }
            set
            {
                items = value;
                OnPropertyChanged("Items");
            }
        }
    }
}
