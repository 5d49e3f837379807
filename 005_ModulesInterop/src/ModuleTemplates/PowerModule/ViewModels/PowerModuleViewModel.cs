/*
 * Builds the view model for a power module from its submodules' input data. The first input data
 * item found is bound to a PowerDataViewModel at bit 0, and the LED is shown when any input item
 * exists. A module whose category is Power is marked PWR. The parameterless constructor builds
 * nothing.
 */
using System.ComponentModel;
using System.Windows;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.LanguageManagement;
using Dorroro.Gui.Common.ViewModels;

namespace ModulesInterop.ModuleTemplates.PowerModule.ViewModels
{
    public class PowerModuleViewModel : ModuleViewModelBase
    {
        private PowerDataViewModel data;
        private bool isLedVisible;

        public PowerModuleViewModel()
        {
        }

        public PowerModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        public PowerDataViewModel Data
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
                foreach (var dataItem in submodule.IoDataInfo.Input)
                {
                    AddDataViewModels(dataItem);
                    // This is set once per input item, so it ends up true only if some submodule
                    // has at least one input.
                    IsLedVisible = true;
                }
            }

            if (Module.Category == IoCheckerModuleCategory.Power)
                ModuleInOut = IoTestModuleInOut.PWR;
        }

        private void AddDataViewModels(DataItem dataItem)
        {
            // Only the first data item reaches this point with Data still null. Later items are
            // ignored.
            if (Data == null)
            {
                var pd = new PowerDataViewModel(dataItem, 0, Module);
                Data = pd;
            }
        }
    }
}
