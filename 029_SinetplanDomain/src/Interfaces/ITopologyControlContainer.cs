using System.ComponentModel;
using System.Windows.Controls;

namespace Sinetplan.Domain.Interfaces
{
    /// <summary>
    /// It was not possible to raise an PropertyChanged event in the ControlContainerWrapper scripting object
    /// This interface is needed as they provide the method 'AddPropertyChanged();'
    /// So, if this interface is implemented (in a view model) it is possible to raise an
    /// PropertyChanged event in this view model
    /// </summary>
    public interface ITopologyControlContainer : INotifyPropertyChanged
    {
        IAnpProject Project { get; set; }

        UserControl Topology { get; set; }
    }
}
