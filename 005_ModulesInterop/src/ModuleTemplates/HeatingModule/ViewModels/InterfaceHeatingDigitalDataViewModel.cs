/*
 * Digital channel view model for the heating interface whose log entry reports the bit switching
 * away from its current value: if DataValue is true it logs old On and new Off, otherwise old Off
 * and new On, and hands the event to the module's EventLogger with device, module, channel symbol,
 * bit description and direction.
 */
using System.ComponentModel;
using Dorroro.EventLogging.Events;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using ModulesInterop.Properties;

namespace ModulesInterop.ModuleTemplates.HeatingModule.ViewModels
{
	public class InterfaceHeatingDigitalDataViewModel : DigitalModule.ViewModels.DigitalDataViewModel
	{
		public InterfaceHeatingDigitalDataViewModel(bool isOutput)
			: base(isOutput)
		{
		}

		public InterfaceHeatingDigitalDataViewModel(
				DataItem dataItem,
				BitDataItem bitDataItem,
				bool isOutput,
				IoCheckerModule module)
			: base(dataItem, bitDataItem,isOutput, module)
		{
		}

		public override void LogValueChangedEvent()
		{
			var oldValue = this.DataValue
				? Resources.Msg_ModuleInterop_ModuleTemplates_EventLogging_On 
				: Resources.Msg_ModuleInterop_ModuleTemplates_EventLogging_Off ;
			var newValue = this.DataValue 
				? Resources.Msg_ModuleInterop_ModuleTemplates_EventLogging_Off 
				: Resources.Msg_ModuleInterop_ModuleTemplates_EventLogging_On;
			var ev = new DataItemBitChangedEvent(this.Module.Device, this.Module.Module, this.ChannelSymbol, this.BitDataItem.Description, this.IsOutput, newValue, oldValue);
			this.Module.EventLogger.LogEvent(ev);
		}
	}
}
