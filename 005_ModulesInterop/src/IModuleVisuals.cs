/*
 * Builds module views either from a device ID and module or from creator data.
 * RegisterGetViewDelegate attaches a per-device delegate that maps a module to its view.
 */
using Dorroro.Domain;
using ModulesInterop.ViewCreators.Domain;


namespace ModulesInterop
{
    public interface IModuleVisuals
    {
        IModuleView CreateModuleView(int deviceID, IoCheckerModule module);
        IModuleView CreateModuleView(ModuleViewCreatorData data);
        void RegisterGetViewDelegate(int deviceId, GetViewsDelegate getView);
    }

    public delegate IModuleView GetViewsDelegate(IoCheckerModule module);
}
