using System;
using System.Linq;
using System.Collections.Generic;
using Velteza.Common.ViewModels;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events.Topology;
using Dorroro.TopologyControl.DeviceEncapsulations;

namespace Dorroro.TopologyControl.ArDomainManagement
{
    /// <summary>
    /// Manages highlight results in the topology to identify the AR domain
    /// </summary>
    public class ArDomainManager : ViewModelBase, IArDomainManager
    {
        
        /// <summary>
        /// Keyed by the context menu type's ToString(), so each menu remembers its own highlighted
        /// station name independently.
        /// </summary>
        private IDictionary<string, string> initiatorStationNames;

        public ArDomainManager()
        {
            initiatorStationNames = new Dictionary<string, string>();
        }

        /// <summary>
        /// Highlight the AR domain in the asset view
        /// </summary>
        /// <param name="args">In parameters are the AR event and the camera view</param>
        /// <param name="createdDevices"></param>
        public void HighlightArDomain(HighlightArDomainEventArgs args, IList<DeviceData> createdDevices)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            // A null, empty or whitespace station name clears the highlight for every device and
            // forgets this menu's entry instead of matching.
            if (string.IsNullOrWhiteSpace(args.InitiatorStationName))
            {
                // Just set all AR domain highlighting to false instead
                HideArDomain(createdDevices, args.ContextMenuType);
                return;
            }

            // Localize the AR domain
            foreach (var device in createdDevices)
            {
                //In all the AR connections of the device
                var defaultArifSetting =
                   device.Device.ArData.ArConnections.Where(c => c.Type != Velteza.Scanner.Domain.ArTypes.S2).
                       Any(p => p.InitiatorStationName == args.InitiatorStationName);
                if (defaultArifSetting)
                {
                    device.IsArDomain = true;
                    continue;
                }
                //Or the PNIOStationName of the device is the same as the one at the diag/ar menu item.
                //This is relevant if we have highlighted the AR domain of an IO-S2 system.
                defaultArifSetting = (device.Device.NameOfStation == args.InitiatorStationName
                                     || device.Device.Interfaces.Any(i => i.NameOfStation.Equals(args.InitiatorStationName,
                                        StringComparison.OrdinalIgnoreCase)));
                if (defaultArifSetting)
                {
                    device.IsArDomain = true;
                    continue;
                }

                // Every device is written on each call, so devices from a previous highlight are
                // cleared without a separate hide.
                device.IsArDomain = false;
            }

            // Removing first keeps Add from throwing on a repeated highlight through the same
            // menu.
            if (initiatorStationNames.ContainsKey(args.ContextMenuType.ToString()))
            {
                initiatorStationNames.Remove(args.ContextMenuType.ToString());
            }

            initiatorStationNames.Add(args.ContextMenuType.ToString(), args.InitiatorStationName);
        }
        /// <summary>
        /// Removes the highlighting of the devices of the AR domain.
        /// </summary>
        /// <param name="createdDevices"></param>
        public void HideArDomain(IList<DeviceData> createdDevices, Gui.Common.DeviceContextMenu.ContextMenuType menuType)
        {
            foreach (DeviceData deviceViewModel in createdDevices)
            {
                deviceViewModel.IsArDomain = false;
            }
            // Only this menu's entry is forgotten; other menus keep their remembered station name
            // even though all devices lose the highlight.
            if (initiatorStationNames.ContainsKey(menuType.ToString()))
            {
                initiatorStationNames.Remove(menuType.ToString());
            }
        }
        public string GetHighlightedIoSystemName( Gui.Common.DeviceContextMenu.ContextMenuType contextMenuType)
        {
            if (initiatorStationNames.ContainsKey(contextMenuType.ToString()))
            {
                return initiatorStationNames[contextMenuType.ToString()];
            }
            // An empty string means nothing is currently highlighted through this menu.
            return string.Empty;
        }
    }
}
