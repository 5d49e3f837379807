/*
 * Gives the alarms toolbar a view model that sets no state of its own, so all its behaviour comes
 * from the base class.
 */
namespace Dorroro.IoCheckerControls.ViewModels;

using Prism.Commands;
using Prism.Events;
using Dorroro.EventLogging;
using Dorroro.EventLogging.Events;
using Dorroro.Gui.Common.Events;
using Dorroro.Gui.Common.ViewModels;
using Dorroro.IoCheckerControls.Properties;
using Dorroro.IoCheckerControls.Views;
using System.Windows;
using System.Windows.Controls;

public class AlarmsToolbarViewModel : Velteza.Common.ViewModels.ViewModelBase
{ 
    public AlarmsToolbarViewModel()
    {
    }
}
