using System.Collections.ObjectModel;
using System.Linq;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.DigitalModule.ViewModels
{
    /// <summary>
    /// A numbered set of bit pairs, shown as one row of a digital module.
    /// </summary>
    public class DigitalDataSetContainer : ViewModelBase
    {
        public DigitalDataSetContainer(int dataIndex)
        {
            DataIndex = dataIndex;
            DataContainers = new ObservableCollection<DigitalDataContainer>();
        }

        public int DataIndex { get; set; }

        public ObservableCollection<DigitalDataContainer> DataContainers { get; private set; }

        public bool IsEmpty => !DataContainers.Any();

        public void AddData(DigitalDataContainer data)
        {
            DataContainers.Add(data);
        }

        /// <summary>
        /// A single bit gets a pair of its own, on the left side.
        /// </summary>
        public void AddData(DigitalDataViewModel data)
        {
            DataContainers.Add(new DigitalDataContainer(DataContainers.Count) { LeftBit = data });
        }
    }
}
