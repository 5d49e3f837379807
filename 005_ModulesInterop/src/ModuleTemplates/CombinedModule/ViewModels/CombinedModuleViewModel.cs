/*
 * Presents one module through whichever analog, digital or IO-Link master child view model matches
 * the module's category, and merges record handling across all three children. The constructor
 * stores the children, subscribes weak handlers to their PropertyChanged events and to its own,
 * then sets the input/output direction and picks a zoom command. Expansion is mirrored both ways:
 * a change to this model's IsExpanded is pushed into the matching child, and a child's change is
 * copied back. The isInnerChange flag marks a push so that the child's echoed notification is
 * ignored instead of being applied again.
 */
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ModulesInterop;
using ModulesInterop.ModuleTemplates.AnalogModule.ViewModels;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using ModulesInterop.ModuleTemplates.HeadModule.ViewModels;
using ModulesInterop.ModuleTemplates.IoLinkMasterModule.ViewModels;

namespace ModulesInterop.ModuleTemplates.CombinedModule.ViewModels
{
    public class CombinedModuleViewModel : ModuleViewModelBase
    {
        private HeadModuleViewModel headModuleVm;
        private AnalogModuleViewModel analogModuleVm;
        private DigitalModuleViewModel digitalModuleVm;
        /// <summary>
        /// Set just before this model pushes IsExpanded into a child; the next child IsExpanded
        /// notification clears it and is otherwise ignored.
        /// </summary>
        private bool isInnerChange;
        private IoLinkMasterViewModel ioLinkMasterVm;
        /// <summary>
        /// Filled from IoLinkMasterVm.Data only when expansion changes on an IO-Link master module.
        /// </summary>
        private object data;

        public CombinedModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category,
            HeadModuleViewModel headModuleVm,
            AnalogModuleViewModel analogModuleVm, DigitalModuleViewModel digitalModuleVm, IoLinkMasterViewModel ioLinkMasterVm)
            : base(module, category)
        {
            HeadModuleVm = headModuleVm;
            AnalogModuleVm = analogModuleVm;
            DigitalModuleVm = digitalModuleVm;
            IoLinkMasterVm = ioLinkMasterVm;
            // The handlers read the child properties, so they are subscribed only after those
            // properties are assigned; weak subscriptions keep the children's event lists from
            // holding this view model alive.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(AnalogModuleVm, "PropertyChanged", AnalogModuleVm_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(DigitalModuleVm, "PropertyChanged", DigitalModuleVm_PropertyChanged);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(IoLinkMasterVm, "PropertyChanged", IoLinkMasterVm_PropertyChanged);
            // Listening to its own PropertyChanged routes every IsExpanded change, including those
            // made by the child handlers below, to the matching child.
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(this, "PropertyChanged", CombinedModuleViewModel_PropertyChanged);
            CreateDataRepresentation();
            // Must run after the children are assigned, because it reads their zoom commands.
            ResolveZoomCommand();
            IsExpandable = true;
        }

        public HeadModuleViewModel HeadModuleVm
        {
            get { return headModuleVm; }
            set
            {
                headModuleVm = value;
                OnPropertyChanged("HeadModuleVm");
            }
        }

        public AnalogModuleViewModel AnalogModuleVm
        {
            get { return analogModuleVm; }
            set
            {
                analogModuleVm = value;
                OnPropertyChanged("AnalogModuleVm");
            }
        }

        public DigitalModuleViewModel DigitalModuleVm
        {
            get { return digitalModuleVm; }
            set
            {
                digitalModuleVm = value;
                OnPropertyChanged("DigitalModuleVm");
            }
        }

        public IoLinkMasterViewModel IoLinkMasterVm
        {
            get { return ioLinkMasterVm; }
            set
            {
                ioLinkMasterVm = value;
                OnPropertyChanged("IoLinkMasterVm");
            }
        }

        public object Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        public override void CreateDataRepresentation()
        {
            // Any submodule with outputs marks the module as output; otherwise it is input.
            // With no submodules it keeps its earlier value.
            foreach (Submodule anySubmodule in Module.Module.Submodules)
            {
                // Example: output counts 0 then 3 give In on the first pass, then Out and a break;
                // counts 0 and 0 end as In.
                if (anySubmodule.IoDataInfo.Output.Count > 0)
                {
                    this.ModuleInOut = IoTestModuleInOut.Out;
                    break;
                }
                else
                    this.ModuleInOut = IoTestModuleInOut.In;
            }
        }

        private void ResolveZoomCommand()
        {
            // Every category except analog, including IO-Link master, takes the digital child's
            // zoom command.
            ShowZoomCommand = Module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.Analog ? AnalogModuleVm.ShowZoomCommand : DigitalModuleVm.ShowZoomCommand;
        }

        private void CombinedModuleViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                isInnerChange = true;
                // The category checks are independent, so only the child that matches the module's
                // category receives the new value.
                if (Module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.Analog) AnalogModuleVm.IsExpanded = IsExpanded;
                if (Module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.Digital) DigitalModuleVm.IsExpanded = IsExpanded;
                if (Module.Module.Category == Velteza.Gsdml.Domain.ModuleCategory.IOLinkMaster)
                {
                    // For IO-Link master modules, the category is also switched and Data is
                    // refreshed from the child on every expansion change.
                    ModuleCategory = IoCheckerModuleCategory.IOLinkMaster;
                    IoLinkMasterVm.IsExpanded = IsExpanded;
                    Data = IoLinkMasterVm.Data;
                }
            }
        }

        private void DigitalModuleVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                // Trace: the user expands this model, the own handler sets the flag and sets the
                // child's IsExpanded to true, the child raises, and this branch clears the flag
                // and returns without writing the value back.
                if (isInnerChange)
                {
                    isInnerChange = false;
                    return;
                }
                // A change that starts in the child lands here and sets this model's IsExpanded,
                // which sends the same value back to the child with the flag set.
                IsExpanded = DigitalModuleVm.IsExpanded;
            }
        }

        private void AnalogModuleVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                if (isInnerChange)
                {
                    // This is the same echo suppression as the digital handler; the flag is
                    // shared, so whichever child reports next clears it.
                    isInnerChange = false;
                    return;
                }
                IsExpanded = AnalogModuleVm.IsExpanded;
            }
        }

        private void IoLinkMasterVm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                if (isInnerChange)
                {
                    isInnerChange = false;
                    return;
                }
                // Copies the IO-Link master child's expansion state up when the change did not
                // come from this model.
                IsExpanded = IoLinkMasterVm.IsExpanded;
            }
        }

        public override List<IModuleRecord> GetRecords()
        {
            // The analog child's returned list is used as the accumulator, so analog records come
            // first, then digital, then IO-Link master.
            var records = AnalogModuleVm.GetRecords();
            records.AddRange(DigitalModuleVm.GetRecords());
            records.AddRange(IoLinkMasterVm.GetRecords());
            return records;
        }

        public override void ProcessRecord(int recordIndex, byte[] recordData)
        {
            // Every record goes to all three children with the same index and bytes, whatever the
            // module's category.
            AnalogModuleVm.ProcessRecord(recordIndex, recordData);
            DigitalModuleVm.ProcessRecord(recordIndex, recordData);
            IoLinkMasterVm.ProcessRecord(recordIndex, recordData);
        }
    }
}
