/*
 * Pairs a module from the loaded protocol with the module found by a scan, if any, plus the
 * channels to list for that pair. Both names are built as "name (order number)".
 */
using System.Collections.Generic;
using Dorroro.Domain;
using Dorroro.Gui.Common.Helpers;
using Dorroro.IoCheckerControls.Properties;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ProtocolModuleChannelDifferences
    {
        public ProtocolModuleChannelDifferences(IModule loadedModule)
        {
            LoadedModule = loadedModule;
            Channels = new List<Channel>();
        }

        public ProtocolModuleChannelDifferences(IModule loadedModule, IModule scannedModule) : this(loadedModule)
        {
            ScannedModule = scannedModule;
        }

        /// <summary>
        /// Unlike CreateModuleName, this always appends the parentheses, even with an empty order
        /// number, and requires LoadedModule to be non-null.
        /// </summary>
        public string LoadedModuleName => LoadedModule.ModuleName + " (" + LoadedModule.OrderNumber + ")";

        public IModule LoadedModule { get; }

        public string ScannedModuleName => CreateModuleName(ScannedModule);

        public IModule ScannedModule { get; }

        public IList<Channel> Channels { get; }

        /// <summary>
        /// A null module means none was scanned at that position, so the resource message is shown
        /// instead of a name.
        /// </summary>
        private string CreateModuleName(IModule module)
        {
            if (module != null)
            {
                return string.IsNullOrEmpty(module.OrderNumber) ? module.ModuleName : module.ModuleName + " (" + module.OrderNumber + ")";
            }
            return Resources.Msg_IoCheckerControls_Views_ProtocolControl_Tags_ModuleNotMatchingMissingModuleMessage;
        }
    }
}
