/*
 * Defines how plugins, keyed by module name, register initialize, per-frame and post-processing
 * callbacks, publish result entries, and publish or look up their parameter collections.
 */
using Dorroro.Common.Plugin;
using Dorroro.Common.Types;
using System.Collections.ObjectModel;

namespace Dorroro.Common.Interfaces;

public interface IPluginManager
{
    /// <summary>
    /// Typed as object, so rows of any type fit; ObservableCollection raises change notifications
    /// when entries are added or removed.
    /// </summary>
    public ObservableCollection<object> GridEntries { get; }

    public void RegisterInitializingHandler(string moduleName, InitializeCallback callback);

    public void RegisterFrameHandler(string moduleName, FrameProcessCallback callback);

    public void RegisterPostProcessingHandler(string moduleName, PostProcessingCallback callback);

    public void PublishResultEntry(DataGridEntry entry);

    public void PublishParameters(string moduleName, ObservableCollection<PluginParameter> parameters);

    public ObservableCollection<PluginParameter> GetParametersForPlugin(string pluginName);
}
