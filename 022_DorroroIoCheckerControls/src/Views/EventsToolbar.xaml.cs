using System.Windows.Controls;
using Dorroro.IoCheckerControls.ViewModels;

namespace Dorroro.IoCheckerControls.Views
{
    /// <summary>
    /// The toolbar of the events panel: saves and clears the event log.
    /// </summary>
    public partial class EventsToolbar : UserControl
    {
        public EventsToolbar(EventsToolbarViewModel eventsToolbarViewModel)
        {
            InitializeComponent();
            DataContext = eventsToolbarViewModel;
        }
    }
}
