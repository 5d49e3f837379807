using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.AnalogModule.ViewModels
{
    /// <summary>
    /// View model for an analog module: one channel view model per input and output item.
    /// </summary>
    public class AnalogModuleViewModel : ModuleViewModelBase
    {
        private ObservableCollection<AnalogDataViewModel> data;

        /// <summary>
        /// Creates no channels. Data stays null until CreateDataRepresentation, hence the null
        /// check in GetChannelDataRepresentation.
        /// </summary>
        public AnalogModuleViewModel()
        {
        }

        public AnalogModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        public ObservableCollection<AnalogDataViewModel> Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Finds the channel whose absolute index equals index, or null.
        /// </summary>
        public override IChannelViewModel GetChannelDataRepresentation(int index)
        {
            return Data?.FirstOrDefault(p => p.AbsoluteDataIndex == index);
        }

        public override void CreateDataRepresentation()
        {
            IsExpandable = true;
            CreateDataViewModels();
            // Removed before it is added so repeated calls register the handler once. The weak
            // manager keeps the module from holding this view model alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(Module.Module, "PropertyChanged", ModulePropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(Module.Module, "PropertyChanged", ModulePropertyChanged);
        }

        private void ModulePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any change of the IO data rebuilds every channel and its numbering.
            if (e.PropertyName == "IODataInfo")
            {
                CreateDataViewModels();
            }
        }

        /// <summary>
        /// The absolute index runs on over all submodules, inputs first; DataIndex starts at 1 for
        /// the inputs and again for the outputs of each submodule.
        /// </summary>
        private void CreateDataViewModels()
        {
            Data = new ObservableCollection<AnalogDataViewModel>();
            // Cleared together with Data so both lists hold the same channels in the same order.
            ChannelData.Clear();
            var index = 0;
            var hasOutputs = false;
            foreach (Submodule submodule in Module.Module.Submodules)
            {
                var inputIndex = 1;
                foreach (DataItem item in submodule.IoDataInfo.Input)
                {
                    Add(item, false, index++, inputIndex++);
                    // Once an output was seen, inputs of later submodules leave the module as Out.
                    // For example, outputs in the first submodule and inputs in the second give
                    // Out.
                    if (!hasOutputs)
                        ModuleInOut = IoTestModuleInOut.In;
                }

                var outputIndex = 1;
                foreach (DataItem item in submodule.IoDataInfo.Output)
                {
                    Add(item, true, index++, outputIndex++);
                    ModuleInOut = IoTestModuleInOut.Out;
                    hasOutputs = true;
                }
            }
        }

        private void Add(DataItem item, bool isOutput, int absoluteIndex, int dataIndex)
        {
            // The channel number always equals the absolute index.
            var dataViewModel = new AnalogDataViewModel(item, isOutput, Module)
            {
                AbsoluteDataIndex = absoluteIndex,
                AbsoluteChannelNumber = absoluteIndex,
                DataIndex = dataIndex
            };
            Data.Add(dataViewModel);
            ChannelData.Add(dataViewModel);
        }
    }
}
