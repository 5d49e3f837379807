/*
 * Declares the Prism pub/sub events shared across the GUI. Each class only fixes the payload type
 * that `IEventAggregator.GetEvent<T>()` publishers and subscribers exchange, as
 * `SelectedDeviceHelper` does with its device events.
 */
using System;
using System.Windows.Controls;
using Prism.Events;
using Dorroro.Common.Events;
using Dorroro.Domain;
namespace Dorroro.Gui.Common.Events
{
	/// <summary>
	/// The payload is typed `object`, so the type gives subscribers no contract on what is sent.
	/// </summary>
	public class KeyPressedEvent : PubSubEvent<object>
	{
	}
	public class CopyEvent : PubSubEvent<object>
	{
	}
	public class CloseDorroroEvent : PubSubEvent<object>
	{
	}
	public class IoTestEvent : PubSubEvent<bool>
	{
	}
	public class DeviceDetailsContinuousReadingDisableEvent : PubSubEvent<bool>
	{
	}
	public class IoTestApiMessageEvent : PubSubEvent<IoCheckEventArgs>
	{
	}
	public class FAddressMessageEvent : PubSubEvent<IoCheckEventArgs>
	{
	}
	public class CollectingDataEvent : PubSubEvent<bool>
	{
	}
	public class IsHelpModuleOpenedEvent : PubSubEvent<object>
	{
	}
	public class HelpModuleOpenedEvent : PubSubEvent<bool>
	{
	}
	public class ClosingHelpEvent : PubSubEvent<object>
	{
	}
	/// <summary>
	/// The payload is an `Action&lt;bool&gt;` callback, so a subscriber can answer the publisher by
	/// invoking it with the outcome.
	/// </summary>
	public class CheckNetworkAdapterEvent : PubSubEvent<Action<bool>>
	{
	}
	public class ClearSettingsNavigationStateEvent : PubSubEvent<object>
	{
	}
	public class NavigateHelpEvent : PubSubEvent<NavigateHelpEventArgs>
	{
	}
	public class ChangeMainScreenEvent : PubSubEvent<bool>
	{
	}
	public class ChangeTopToolbarEvent : PubSubEvent<bool>
	{
	}
	public class ChangeMainHeaderEvent : PubSubEvent<string>
	{
	}
	public class ChangeIconEvent : PubSubEvent<string>
	{
	}
	public class ChangeTitleEvent : PubSubEvent<string>
	{
	}
	public class ChangeSelectedDeviceEvent : PubSubEvent<ChangeSelectedDeviceEventArgs>
	{
	}
}
