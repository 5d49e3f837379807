/*
 * Represents a pneumatic supply module by one power data view model. That view model is taken from
 * the first bit whose text id contains "QI" among the module's input items marked for use as bits.
 * The parameterized constructor builds this immediately. The LED is shown when any submodule has
 * at least one input item, and modules in the Power category are tagged PWR.
 */
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.PneumaticModule.ViewModels
{
    public class PneumaticPsuModuleViewModel : ModuleViewModelBase
    {
        private ModuleTemplates.PowerModule.ViewModels.PowerDataViewModel data;
        private bool isLedVisible;

        /// <summary>
        /// Builds nothing; CreateDataRepresentation reads Module, so it can run only after Module
        /// is set.
        /// </summary>
        public PneumaticPsuModuleViewModel()
        {
        }

        public PneumaticPsuModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
        : base(module, category)
        {
            CreateDataRepresentation();
        }

        public ModuleTemplates.PowerModule.ViewModels.PowerDataViewModel Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }

        }

        public bool IsLedVisible
        {
            get { return isLedVisible; }
            set
            {
                isLedVisible = value;
                OnPropertyChanged("IsLedVisible");
            }
        }

        public override void CreateDataRepresentation()
        {
            foreach (var submodule in Module.Module.Submodules)
            {
                foreach (DataItem dataItem in submodule.IoDataInfo.Input)
                {
                    AddDataViewModels(dataItem);
                    // Set for every input item, whether or not a QI bit is found in it.
                    IsLedVisible = true;
                }
            }

            if (Module.Category == IoCheckerModuleCategory.Power)
            {
                ModuleInOut = IoTestModuleInOut.PWR;
            }
        }

        private void AddDataViewModels(DataItem dataItem)
        {
            // Once Data is set, later items and bits are skipped, so the first match wins, and
            // calling CreateDataRepresentation again keeps the existing Data.
            if (Data == null && dataItem.UseAsBits)
            {
                foreach (BitDataItem bitDataItem in dataItem.BitDataItems)
                {
                    if (Data == null && bitDataItem.TextId != null && bitDataItem.TextId.Contains("QI"))
                    {
                        var powerDataViewModel = new ModuleTemplates.PowerModule.ViewModels.PowerDataViewModel(dataItem, bitDataItem.BitOffset, Module);
                        Data = powerDataViewModel;
                    }
                }
            }
        }
    }
}
