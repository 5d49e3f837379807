/*
 * Builds the bit view of an IO-Link master module, laid out by Device.DeviceID: 787 and 788 share
 * view model builders but order Data differently, 773 has its own builders, and 774 shows only
 * status bits. CreateDataRepresentation first fills the shared Inputs, Outputs and Status lists
 * and portParameters, then the per-device data methods lay them into Data, which GetChannelData
 * flattens into ChannelData. GetRecords asks for a read of record 0xE5, and ProcessRecord feeds
 * its parsed port states into the Status bits. A Value change on any PortConfigControl parameter
 * rebuilds Data and the channel list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PcapDotNet.Packets.PnioCm;
using ModulesInterop.ModuleTemplates.DigitalModule.ViewModels;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;

namespace ModulesInterop.ModuleTemplates.IoLinkMasterModule.ViewModels
{
	public class IoLinkMasterViewModel : ModuleViewModelBase
	{
		private DigitalDataOctets data;
		private DataOctetFormatter dataFormatter;
		/// <summary>
		/// Parameters whose Id contains PortConfigControl, in record order; CreateInOuts picks each
		/// port's input or output bit from its Value.
		/// </summary>
		private List<ModuleParameter> portParameters;
		/// <summary>
		/// Dispatcher of the thread that ran CreateDataRepresentation; the 774 layout adds its bits
		/// through it.
		/// </summary>
		private Dispatcher dispatcher;
		
		public IoLinkMasterViewModel()
		{
		}

		public IoLinkMasterViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
			: base(module, category)
		{
			CreateDataRepresentation();
		}

		public DigitalDataOctets Data
		{
			get
			{
				return data;
			}
			set
			{
				data = value;
				// Each replacement of Data, including those made inside CreateInOuts, notifies
				// bound views.
				OnPropertyChanged("Data");
			}
		}

		public List<DigitalDataViewModel> Status { get; private set; }

		public List<DigitalDataViewModel> Inputs { get; private set; }

		public List<DigitalDataViewModel> Outputs { get; private set; }

		/// <summary>
		/// Rebuilds ChannelData on every call so it follows the current Data, which port changes
		/// replace.
		/// </summary>
		public override System.Collections.ObjectModel.ObservableCollection<IChannelViewModel> GetChannelData()
		{
			UpdateChannelData();
			return ChannelData;
		}

		/// <summary>
		/// Numbers channels 0, 1, 2… in Data.AllBits order, discarding whatever ChannelData held
		/// before.
		/// </summary>
		private void UpdateChannelData()
		{
			ChannelData.Clear();
			var index = 0;
			foreach (var data in Data.AllBits)
			{
				data.AbsoluteChannelNumber = index;
				ChannelData.Add(data);
				index++;
			}
		}

		public override void CreateDataRepresentation()
		{
			// Captured here because CreateEt200ecoPnData later adds to Data through this
			// dispatcher.
			dispatcher = Dispatcher.CurrentDispatcher;

			IsExpandable = true;
			dataFormatter = new DataOctetFormatter();
			Data = new DigitalDataOctets(dataFormatter);

			Inputs = new List<DigitalDataViewModel>();
			Outputs = new List<DigitalDataViewModel>();
			Status = new List<DigitalDataViewModel>();

			HookParameters();

			// View models must exist before the data methods run, since those read Status, Inputs,
			// Outputs and portParameters; each call acts only for its own DeviceID.
			CreateEt200SPViewModels();
			CreateEt200AlViewModels();
			CreateEt200ecoPnViewModels();
			CreateEt200proViewModels();

			CreateEt200SPData();
			CreateEt200AlData();
			CreateEt200ecoPnData();
			CreateEt200proData();
		}

		public override List<IModuleRecord> GetRecords()
		{
			var records = new List<IModuleRecord>();
			// One read of record index 0xE5, 221 bytes long, from subslot 1 of this module's slot.
			var masterPortStatusRecord = new ModuleRecord
			{
				Api = (int) Module.Module.Api,
				SlotNumber = Module.Module.ModuleIndex,
				SubslotNumber = 1,
				Index = 0xE5,
				RecordLength = 221,
				Type = ModuleRecordTypeEnum.Read
			};
			records.Add(masterPortStatusRecord);
			return records;
		}

		public override void ProcessRecord(int recordIndex, byte[] recordData)
		{
			// Acts only on a non-empty record with index 0xE5 whose first byte is not 0xCC;
			// anything else is ignored.
			if (recordData.Any() && (recordData[0] != 0xCC) && (recordIndex == 0xE5))
			{
				var record = new MasterPortStatusRecord(recordData);
				UpdateStatus(record);
			}
		}

		private void UpdateStatus(MasterPortStatusRecord record)
		{
			foreach (var portStatus in record.PortsStatus)
			{
				// A port's status bit is true only when it operates and reports DeviceConnected.
				var value = portStatus.Operate && (portStatus.ConfigStatus == PortCfgStatus.DeviceConnected);
				// The port's position in PortsStatus selects the Status bit with that BitOffset;
				// ports without such a bit change nothing.
				var bitOffset = record.PortsStatus.IndexOf(portStatus);
				var data = Status.FirstOrDefault(p => p.BitOffset == bitOffset);
				if (data != null)
				{
					data.DataValue = value;
				}
			}
		}

		/// <summary>
		/// Removing before adding keeps repeated calls from registering the handler twice;
		/// WeakEventManager holds the handler weakly, so the parameters do not keep this view model
		/// alive.
		/// </summary>
		private void HookParameters()
		{
			foreach (var configurationRecord in Module.Module.ConfigurationRecords.Records)
			{
				foreach (var parameter in configurationRecord.Parameters.Where(p => !string.IsNullOrEmpty(p.Id) && p.Id.Contains("PortConfigControl")).ToList())
				{
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(parameter, "PropertyChanged", ParameterPropertyChanged);
					WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(parameter, "PropertyChanged", ParameterPropertyChanged);
				}
			}
		}

		/// <summary>
		/// Only Value changes rebuild; each data method acts only for its DeviceID, the 774 layout
		/// is not rebuilt here, and ChannelData is then renumbered from the new Data.
		/// </summary>
		private void ParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Value")
			{
				CreateEt200SPData();
				CreateEt200AlData();
				CreateEt200proData();
				UpdateChannelData();
			}
		}

		private void CreateEt200AlViewModels()
		{
			// Device 788 uses the same in/out and status builders as 787.
			if (Module.Device.DeviceID == 788)
			{
				CreateEt200SPInOutBits();
				CreateEt200SPStatus();
			}
		}

		private void CreateEt200SPViewModels()
		{
			if (Module.Device.DeviceID == 787)
			{
				CreateEt200SPInOutBits();
				CreateEt200SPStatus();
			}
		}

		/// <summary>
		/// Each submodule gives one bit per quarter of its inputs and of its outputs: with step
		/// Count/4, only items at 0, step, 2·step and 3·step get a view model. Example: 32 inputs
		/// give step 8, items 0, 8, 16, 24 and DataIndex 1 to 4; 16 inputs give step 4 and
		/// DataIndex 1, 1, 2, 2. Input and Output each need at least 4 items, since a step of 0
		/// makes the modulo throw DivideByZeroException.
		/// </summary>
		private void CreateEt200SPInOutBits()
		{
			foreach (Submodule submodule in Module.Module.Submodules)
			{
				var index = 0;
				foreach (DataItem dataItem in submodule.IoDataInfo.Input)
				{
					int inputByteSize = submodule.IoDataInfo.Input.Count / 4;
					if ((index % inputByteSize) == 0)
					{
						var data = new BitDataItem { ShortDescription = "Q" };
						var dataVM = new DigitalDataViewModel(dataItem, data, false, Module);
						dataVM.DataIndex = (index / 8) + 1;
						Inputs.Add(dataVM);
					}
					index++;
				}

				index = 0;
				foreach (DataItem dataItem in submodule.IoDataInfo.Output)
				{
					// The output step is taken from the output count, so the outputs are
					// grouped by their own size.
					int outputByteSize = submodule.IoDataInfo.Output.Count / 4;
					if ((index % outputByteSize) == 0)
					{
						var data = new BitDataItem { ShortDescription = "Q" };
						var dataVM = new DigitalDataViewModel(dataItem, data, true, Module);
						dataVM.DataIndex = (index / 8) + 1;
						Outputs.Add(dataVM);
					}
					index++;
				}
			}
		}

		private void CreateEt200SPData()
		{
			if (Module.Device.DeviceID == 787)
			{
				// CreateInOuts must come first because it replaces Data with an empty non-indexed
				// container, which is also why a rebuild does not append to old bits.
				var inOuts = CreateInOuts();
				// Two status bits then two in/out bits: four ports give S0, S1, IO0, IO1, S2, S3,
				// IO2, IO3.
				for (int i = 0; i < Status.Count; i = i + 2)
				{
					Data.AddRange(Status.Skip(i).Take(2));
					Data.AddRange(inOuts.Skip(i).Take(2));
				}
			}
		}

		private void CreateEt200AlData()
		{
			if (Module.Device.DeviceID == 788)
			{
				var inOuts = CreateInOuts();
				// One status bit then that port's in/out bit: S0, IO0, S1, IO1.
				for (int i = 0; i < Status.Count; i = i + 1)
				{
					Data.AddRange(Status.Skip(i).Take(1));
					Data.AddRange(inOuts.Skip(i).Take(1));
				}
			}
		}

		/// <summary>
		/// For each port in portParameters order, a Value of 4 takes Outputs at that position and
		/// any other value takes Inputs, so both lists need at least as many entries as there are
		/// ports; Convert.ToUInt32 throws if a Value cannot be converted.
		/// </summary>
		private List<DigitalDataViewModel> CreateInOuts()
		{
			// Side effect: dataFormatter and Data are replaced, leaving Data empty for the caller
			// to fill.
			dataFormatter = new DataOctetFormatter
			{
				IsIndexed = false
			};
			Data = new DigitalDataOctets(dataFormatter);

			var portidx = 0;
			var inOuts = new List<DigitalDataViewModel>();
			foreach (var port in portParameters)
			{
				if (Convert.ToUInt32(port.Value) == 4)
				{
					inOuts.Add(Outputs[portidx]);
				}
				else
				{
					inOuts.Add(Inputs[portidx]);
				}
				portidx++;
			}

			return inOuts;
		}

		private void CreateEt200SPStatus()
		{
			// Gathered across all configuration records; BitOffset is the port's position in this
			// list and DataIndex one more, so ports get DataIndex 1, 2, 3…
			portParameters = Module.Module.ConfigurationRecords.Records
				.SelectMany(p => p.Parameters.Where(s => !string.IsNullOrEmpty(s.Id) && s.Id.Contains("PortConfigControl")))
				.ToList();
			foreach (var port in portParameters)
			{
				var data = new BitDataItem { ShortDescription = "C" };
				var dataVM = new DigitalDataViewModel(Module, data, false);
				dataVM.BitOffset = portParameters.IndexOf(port);
				dataVM.DataIndex = dataVM.BitOffset + 1;
				Status.Add(dataVM);
			}
		}

		private void CreateEt200ecoPnViewModels()
		{
			if (Module.Device.DeviceID == 774)
			{
				CreateEt200ecoPnStatus();
			}
		}

		private void CreateEt200ecoPnInOutBits()
		{
			foreach (Submodule submodule in Module.Module.Submodules)
			{
				if (submodule.SelectedUseableSubmodule != null)
				{
					var index = 0;
					foreach (DataItem dataItem in submodule.IoDataInfo.Input)
					{
						int inputByteSize = submodule.IoDataInfo.Input.Count / 4;
						if ((index % inputByteSize) == 0)
						{
							var data = new BitDataItem { ShortDescription = "Q" };
							var dataVM = new DigitalDataViewModel(dataItem, data, false, Module);
							dataVM.DataIndex = (index / 8) + 1;
							Inputs.Add(dataVM);
						}
						index++;
					}

					index = 0;
					foreach (DataItem dataItem in submodule.IoDataInfo.Output)
					{
						int outputByteSize = submodule.IoDataInfo.Output.Count / 4;
						if ((index % outputByteSize) == 0)
						{
							var data = new BitDataItem { ShortDescription = "Q" };
							var dataVM = new DigitalDataViewModel(dataItem, data, true, Module);
							dataVM.DataIndex = (index / 8) + 1;
							Outputs.Add(dataVM);
						}
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Data holds only the status bits, one per selected submodule.
		/// </summary>
		private void CreateEt200ecoPnData()
		{
			if (Module.Device.DeviceID == 774)
			{
				dataFormatter = new DataOctetFormatter
				{
					IsIndexed = false
				};
				Data = new DigitalDataOctets(dataFormatter);
				// Invoke runs the add on the captured dispatcher's thread and waits for it to
				// finish.
				dispatcher.Invoke(() => Data.AddRange(Status));
			}
		}

		private void CreateEt200ecoPnStatus()
		{
			if (Module.Device.DeviceID == 774)
			{
				foreach (Submodule submodule in Module.Module.Submodules)
				{
					if (submodule.SelectedUseableSubmodule != null)
					{
						var data = new BitDataItem { ShortDescription = "L" };
						var dataVM = new DigitalDataViewModel(Module, data, false);
						// Offset is the submodule's position minus one, so the submodule at
						// position 1 gets BitOffset 0 and DataIndex 1.
						dataVM.BitOffset = Module.Module.Submodules.IndexOf(submodule) - 1;
						dataVM.DataIndex = dataVM.BitOffset + 1;
						Status.Add(dataVM);
					}
				}
			}
		}

		private void CreateEt200proViewModels()
		{
			// Device 773 builds in/out bits and per-port status like 787, with status bits
			// labelled L.
			if (Module.Device.DeviceID == 773)
			{
				CreateEt200proInOutBits();
				CreateEt200proPnStatus();
			}
		}

		private void CreateEt200proPnStatus()
		{
			portParameters = Module.Module.ConfigurationRecords.Records
				.SelectMany(p => p.Parameters.Where(s => !string.IsNullOrEmpty(s.Id) && s.Id.Contains("PortConfigControl")))
				.ToList();
			foreach (var port in portParameters)
			{
				var data = new BitDataItem { ShortDescription = "L" };
				var dataVM = new DigitalDataViewModel(Module, data, false);
				dataVM.BitOffset = portParameters.IndexOf(port);
				dataVM.DataIndex = dataVM.BitOffset + 1;
				Status.Add(dataVM);
			}
		}

		private void CreateEt200proData()
		{
			if (Module.Device.DeviceID == 773)
			{
				dataFormatter = new DataOctetFormatter
				{
					IsIndexed = false
				};
				Data = new DigitalDataOctets(dataFormatter);

				var inOutList = CreateInOuts();

				// Each port's in/out bit comes before its status bit: IO0, S0, IO1, S1.
				for (int i = 0; i < Status.Count; i = i + 1)
				{
					Data.AddRange(inOutList.Skip(i).Take(1));
					Data.AddRange(Status.Skip(i).Take(1));
				}
			}
		}

		/// <summary>
		/// Same quarter-step grouping and DataIndex rule as CreateEt200SPInOutBits.
		/// </summary>
		private void CreateEt200proInOutBits()
		{
			foreach (Submodule submodule in Module.Module.Submodules)
			{
				var index = 0;
				foreach (DataItem dataItem in submodule.IoDataInfo.Input)
				{
					int inputByteSize = submodule.IoDataInfo.Input.Count / 4;
					if ((index % inputByteSize) == 0)
					{
						var data = new BitDataItem { ShortDescription = "Q" };
						var dataVM = new DigitalDataViewModel(dataItem, data, false, Module);
						dataVM.DataIndex = (index / 8) + 1;
						Inputs.Add(dataVM);
					}
					index++;
				}

				index = 0;
				foreach (DataItem dataItem in submodule.IoDataInfo.Output)
				{
					int outputByteSize = submodule.IoDataInfo.Output.Count / 4;
					if ((index % outputByteSize) == 0)
					{
						var data = new BitDataItem { ShortDescription = "Q" };
						var dataVM = new DigitalDataViewModel(dataItem, data, true, Module);
						dataVM.DataIndex = (index / 8) + 1;
						Outputs.Add(dataVM);
					}
					index++;
				}
			}
		}
	}
}
