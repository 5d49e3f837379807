/*
 * Declares several Prism composite events, each typed by its payload: strings, booleans, untyped
 * objects, an Action<bool> callback, and an argument object for device selection.
 * ChangeSelectedDeviceEventArgs bundles a key with an optional device and device collection, and
 * its private setters fix all three values at construction.
 */
namespace Dorroro.Gui.Common.Events
{
    using System.Collections.ObjectModel;
    using Microsoft.Practices.Prism.Events;
    using Dorroro.Domain;

    public class ChangeSelectedDeviceEvent : CompositePresentationEvent<ChangeSelectedDeviceEventArgs>
    {
    }

    public class ChangeMainScreenEvent : CompositePresentationEvent<bool>
    {
    }

    public class ChangeMainHeaderEvent : CompositePresentationEvent<string>
    {
    }

    public class ChangeTopToolbarEvent : CompositePresentationEvent<bool>
    {
    }

    public class CloseDorroroEvent : CompositePresentationEvent<object>
    {
    }

    /// <summary>
    /// The payload is an Action&lt;bool&gt; delegate rather than a plain value.
    /// </summary>
    public class CheckNetworkAdapterEvent : CompositePresentationEvent<System.Action<bool>>
    {
    }

    public class ClearSettingsNavigationStateEvent : CompositePresentationEvent<object>
    {
    }

    public class ChangeSelectedDeviceEventArgs
    {
        public ChangeSelectedDeviceEventArgs(string key, IDevice selectedDevice, ObservableCollection<IDevice> selectedDevices)
        {
            this.Key = key;
            this.SelectedDevice = selectedDevice;
            this.SelectedDevices = selectedDevices;
        }

        /// <summary>
        /// This key-only form leaves SelectedDevice and SelectedDevices null, so subscribers must
        /// allow for both being null.
        /// </summary>
        public ChangeSelectedDeviceEventArgs(string key)
        {
            this.Key = key;
        }

        public string Key { get; private set; }

        public IDevice SelectedDevice { get; private set; }

        public ObservableCollection<IDevice> SelectedDevices { get; private set; }
    }
}
