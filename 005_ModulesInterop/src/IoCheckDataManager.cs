/*
 * Holds the shared data of an IO check as one bindable object: the device and its controller, the
 * module list with the selected module, the module parameter collection, a list of parameters and
 * two flags for the view. It runs no logic of its own; every setter stores its value and raises a
 * change notification, so callers fill and update it and the view follows.
 */
using System.Collections.Generic;
using Dorroro.Gui.Common.ViewModels;
using System.Collections.ObjectModel;
using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;

namespace ModulesInterop
{
    public class IoCheckDataManager : ViewModelBase, IIoCheckDataManager
    {        
        #region fields
        private IDevice device;
        private ObservableCollection<IoCheckerModule> modules;
        private IoCheckerModule selectedModule;
        private Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<IModule> moduleParameters;
        private bool areModulesLoaded;
        private bool isModuleSelected;
        private ControllerViewModel controller;
        private List<IModule> parametersCopy;
        #endregion

        #region constructors
        public IoCheckDataManager()
        {
            // Both collections start empty so bindings see a list at once; Device, Controller,
            // SelectedModule and ParametersCopy stay null until assigned.
            Modules = new ObservableCollection<IoCheckerModule>();
            ModuleParameters = new SerializableCollection<IModule>();
        }
        #endregion

        #region properties

        public IDevice Device
        {
            get { return device; }
            set 
            { 
                device = value;
                OnPropertyChanged("Device");
            }
        }

        public ControllerViewModel Controller
        {
            get { return controller; }
            set 
            { 
                controller = value;
                OnPropertyChanged("Controller");
            }
        }

        public ObservableCollection<IoCheckerModule> Modules
        {
            get { return modules; }
            set 
            { 
                // Replacing the collection raises Modules so bound lists switch to the new
                // instance; adding to or removing from the existing one is reported by the
                // ObservableCollection itself.
                modules = value;
                OnPropertyChanged("Modules");
            }
        }

        public Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<IModule> ModuleParameters
        {
            get { return moduleParameters; }
            set 
            { 
                moduleParameters = value;
                OnPropertyChanged("ModuleParameters");
            }
        }

        public IoCheckerModule SelectedModule
        {
            get { return selectedModule; }
            set 
            {
                selectedModule = value;
                OnPropertyChanged("SelectedModule");
            }
        }

        public List<IModule> ParametersCopy
        {
            get { return parametersCopy; }
            set
            {
                // A plain List, so only replacing the whole list notifies; changes made inside it
                // are not announced.
                parametersCopy = value;
                OnPropertyChanged("ParametersCopy");
            }
        }

        public bool IsModuleSelected
        {
            get { return isModuleSelected; }
            set 
            { 
                // Kept apart from SelectedModule: setting one does not change the other, so
                // callers must keep both in step.
                isModuleSelected = value;
                OnPropertyChanged("IsModuleSelected");
            }
        }

        #endregion

        public bool AreModulesLoaded
        {
            get { return areModulesLoaded; }
            set 
            { 
                areModulesLoaded = value;
                OnPropertyChanged("AreModulesLoaded");
            }
        }
    }
}
