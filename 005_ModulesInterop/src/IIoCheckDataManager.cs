/*
 * Holder of the data an IO check works on: the device and controller, the observable module list
 * with its selected module, and two parameter collections, one a plain list and one serializable.
 * It raises PropertyChanged so bindings track changes. Every member is settable, so any holder of
 * the interface can replace the module list or the selection.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using Dorroro.Domain;
using Dorroro.Utilities.SerializableCollections;


namespace ModulesInterop
{
    public interface IIoCheckDataManager : INotifyPropertyChanged
    {
        // PROPERTIES
        IDevice                             Device                      { get; set; }
        ControllerViewModel                 Controller                  { get; set; }
        ObservableCollection<IoCheckerModule> Modules                   { get; set; }
        IoCheckerModule                       SelectedModule            { get; set; }
        System.Collections.Generic.List<IModule>  ParametersCopy                  { get; set; }
        Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<IModule> ModuleParameters            { get; set; }
        bool                                AreModulesLoaded            { get; set; }
        bool                                IsModuleSelected            { get; set; }
    }
}
