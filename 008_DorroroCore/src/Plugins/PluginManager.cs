/*
 * Serves plugins as their host: handler registrations are forwarded to the capture manager, result
 * rows are collected for display, and each plugin's parameter set is stored for lookup by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Plugin;
using Dorroro.Common.Types;

namespace Dorroro.Core.Plugins
{
    public class PluginManager : IPluginManager
    {
        private readonly ICaptureManager captureManager;
        private readonly Dispatcher dispatcher;
        private readonly ObservableCollection<object> gridEntries = new ObservableCollection<object>();
        private readonly List<DorroroPlugin> plugins = new List<DorroroPlugin>();

        public PluginManager(ICaptureManager captureManager)
        {
            // Captures the constructing thread's dispatcher, which PublishResultEntry relies on,
            // so the manager should be created on the thread that owns the bound UI.
            dispatcher = Dispatcher.CurrentDispatcher;
            this.captureManager = captureManager;
        }

        public void RegisterInitializingHandler(string moduleName, InitializeCallback callback)
        {
            captureManager.RegisterInitializingCallback(moduleName, callback);
        }

        public void RegisterFrameHandler(string moduleName, FrameProcessCallback callback)
        {
            captureManager.RegisterFrameCallback(moduleName, callback);
        }

        public void RegisterPostProcessingHandler(string moduleName, PostProcessingCallback callback)
        {
            captureManager.RegisterPostProcessingCallback(moduleName, callback);
        }

        public void PublishResultEntry(DataGridEntry entry)
        {
            // BeginInvoke queues the add and returns at once, so the entry may not yet be in
            // GridEntries when this call returns.
            dispatcher.BeginInvoke(new Action(delegate { GridEntries.Add(entry); }));
        }

        public ObservableCollection<object> GridEntries => gridEntries;

        public void PublishParameters(string moduleName, ObservableCollection<PluginParameter> parameters)
        {
            DorroroPlugin plugin = new DorroroPlugin();
            plugin.Name = moduleName;
            plugin.Parameters = parameters;
            // Each call appends a new record, even for a name already published;
            // GetParametersForPlugin then returns the first one added.
            plugins.Add(plugin);
        }

        public ObservableCollection<PluginParameter>? GetParametersForPlugin(string pluginName)
        {
            // Matching uses string equality, so it is exact and case-sensitive; an unknown name
            // yields null rather than an empty collection.
            DorroroPlugin? result = plugins.FirstOrDefault(p => p.Name == pluginName);
            return result?.Parameters;
        }
    }

    public class DorroroPlugin
    {
        public string Name { get; set; } = null!;

        public ObservableCollection<PluginParameter> Parameters { get; set; } = null!;
    }
}
