/*
 * Writes a CSV file listing the devices of a topology that support ProfiEnergy. Export first
 * replaces the settings' column list with a fixed set of fifteen columns. It then writes a header
 * row holding the file name and a row of translated column titles. Next it walks the devices and
 * turns each qualifying one into a PeCSVMembers row model. Plain columns go into the device's
 * first record, while list columns (IO controllers, modes, commands) fill one record per item
 * downward from it. Values are read from the row models by property name through reflection, and
 * the records are then handed to the CSV file engine.
 */
using Dorroro.Common.ExportManager;
using Dorroro.Core.Properties;
using Dorroro.Domain.ProfiEnergy;
using Velteza.Common.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dorroro.Core.UnifiedExportManager
{
	public class ProfiEnergyDevicesToCsvExporter
	{
		/// <summary>
		/// Record index at which each exported device starts; only its count is read, to give the
		/// next device its 1-based number. Export resets it so numbering restarts at 1 on every
		/// call.
		/// </summary>
		private List<int> deviceRowIndexes = new List<int>();

		public void Export(ExportSettings settings)
		{
			deviceRowIndexes = new List<int>();

			// Must run first: the CsvExportData constructor and the header and data steps below
			// all read settings.ColumnStates, which this call overwrites.
			SetCollumnStates(settings);
			var exportData = new CsvExportData(settings.ColumnStates, settings.Topologies.Count, settings.Culture);
			CreateHeaders(settings, exportData);
			CreateExportedData(settings, exportData);
			var file = new CsvExportFileEngine(exportData.RecordClass, settings.Culture);
			file.WriteFile(settings.Path, exportData.Records);
		}

		/// <summary>
		/// Flat row model for one device; its property names must match the PropertyPath and
		/// ListPropertyPath strings given in SetCollumnStates, since values are looked up by name.
		/// </summary>
		private class PeCSVMembers
		{
			public string DeviceNumber { get; set; }
			public string NameOfStation { get; set; }
			public string DeviceType { get; set; }
			public string DeviceIp { get; set; }
			public string DeviceMacAddress { get; set; }
			public string DeviceRole { get; set; }
			public List<DeviceIOControllerCsv> DeviceIOControllers { get; set; }
			public string DeviceVendorName { get; set; }
			public string Version { get; set; }

			public string SleepMode { get; set; }
			public string WakeUpMethood { get; set; }

			public List<SupportedPeModesCsv> SupportedCsvModes { get; set; }
			public List<SupportedCommandsCsv> SupportedCsvCommands{ get; set; }
			public PeCSVMembers(int deviceNo ,Dorroro.Domain.IDevice device, ProfiEnergyData PEData)
			{
				DeviceNumber = deviceNo.ToString();
				NameOfStation = device.NameOfStation;
				DeviceType = device.DeviceType;
				DeviceIp = device.IpAddress;
				DeviceMacAddress = device.MAC;
				DeviceRole = device.Role.GetDescription();
				// When ArData is null or has no connections the comparison is false, so the column
				// still gets one item reading "unknown" instead of no rows.
				DeviceIOControllers = device.ArData?.ArConnections.Count > 0 ? device.ArData?.ArConnections.GetControllerNames().Select(x => new DeviceIOControllerCsv() { ControllerName = x }).ToList() : new List<DeviceIOControllerCsv>() { new DeviceIOControllerCsv() { ControllerName= "unknown"} } ;
				DeviceVendorName = device.ManufacturerName;
				SupportedCsvModes = new List<SupportedPeModesCsv>();
				SupportedCsvCommands = new List<SupportedCommandsCsv>();

				Version = PEData.Version.ToString();
				SleepMode = PEData.SupportedModes.Any(x => x.IsSleepMode) ? Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_SleepModeAvailableValue : Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_SleepModeNotAvailableValue;
				// Stays "-" unless a PeSleepMode is found below; with several sleep modes the last
				// one's wake-up method wins, written as its integer value.
				WakeUpMethood = "-";

				foreach (PeMode mode in PEData.SupportedModes)
				{
					var supportedMode = new SupportedPeModesCsv();
					supportedMode.ModeName = mode.ToString();
					// Only energy-saving and sleep modes carry pause and operate times; any other
					// mode gets "-" in both columns.
					if (mode is PeEnergySavingMode || mode is PeSleepMode)
					{
						var savingModeSetting = mode as PeEnergySavingMode;
						if (savingModeSetting != null)
						{
							supportedMode.MinPauseTime = savingModeSetting.TimeMinPause.GetTimeLapse();
							supportedMode.TimeToOperate = savingModeSetting.RegularTimeToOperate.GetTimeLapse();
						}
						var sleepModeSetting = mode as PeSleepMode;
						if (sleepModeSetting != null)
						{
							supportedMode.MinPauseTime = sleepModeSetting.TimeMinPause.GetTimeLapse();
							supportedMode.TimeToOperate = sleepModeSetting.RegularTimeToOperate.GetTimeLapse();
							WakeUpMethood = ((int)sleepModeSetting.WakeUpMethod).ToString();
						}
					}
					else
					{
						supportedMode.MinPauseTime = "-";
						supportedMode.TimeToOperate = "-";
					}

					SupportedCsvModes.Add(supportedMode);
				}

				// The service request ids are turned into text and split on newlines, dropping
				// empty lines, so each non-empty line becomes one command row.
				var serviceRequests = PEData.ServiceRequestIds.ToString().Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

				foreach (var serviceRequest in serviceRequests)
				{
					SupportedCsvCommands.Add(new SupportedCommandsCsv() { CommandName = serviceRequest });
				}
			}
		}

		private class SupportedPeModesCsv
		{
			public string ModeName { get; set; }
			public string MinPauseTime { get; set; }

			public string TimeToOperate { get; set; }
		}

		private class SupportedCommandsCsv
		{
			public string CommandName { get; set; }
		}

		private class DeviceIOControllerCsv
		{
			public string ControllerName { get; set; }
		}
		private void CreateExportedData(ExportSettings settings, CsvExportData exportData)
		{

			exportData.ResetIndexes();

			foreach (var device in settings.Topology.DeviceCollection)
			{
				// Devices without ProfiEnergy support or without a version are skipped entirely
				// and take no number.
				if (device.ProfiEnergy.IsProfiEnergySupported && device.ProfiEnergy.Version != null)
				{
					// Added before the row model is built, so the count passed next is 1 for the
					// first exported device, 2 for the second, and so on.
					deviceRowIndexes.Add(exportData.Records.Count);

					var CsvData = new PeCSVMembers(deviceRowIndexes.Count, device, device.ProfiEnergyData);
					object headerRecord = exportData.GetRecordAt(exportData.MainIndex);

					// Scalar columns write into the device's first record; list columns write item
					// n into record MainIndex + n. A device with two modes at MainIndex 3 puts
					// mode names, pause times and operate times in records 3 and 4, while its
					// single controller goes into record 3 only.
					foreach (ExportColumnState columnState in settings.ColumnStates.Where(currentColumn => currentColumn.ColumnType != ExportColumnType.MainHeader))
					{
						if (string.IsNullOrEmpty(columnState.ListPropertyPath))
						{
							exportData.SetValue(GetPropertyString(CsvData, columnState), headerRecord, columnState.Header);
						}
						else
						{
							// Reset per column so every list column starts at the device's first
							// record rather than below the previous list.
							exportData.LocalItemIndex = 0;
							var peModeMembers = GetPropertyValue(CsvData, columnState.ListPropertyPath) as IEnumerable;

							foreach (object instance in peModeMembers)
							{
								int recordIndex = exportData.LocalItemIndex + exportData.MainIndex;
								object list = exportData.GetRecordAt(recordIndex);
								exportData.SetValue(GetPropertyString(instance, columnState), list, columnState.Header);
								exportData.LocalItemIndex++;
							}
						}
					}


					// Both indexes are set to the record count before AddEmptyRecord and then
					// advanced by one, so if the device left the count at 5 the next device starts
					// at index 6.
					exportData.MainIndex = exportData.Records.Count;
					exportData.GlobalIndex = exportData.Records.Count;
					exportData.AddEmptyRecord();

					exportData.GlobalIndex++;
					exportData.MainIndex++;
				}
			}
		}




		private string GetPropertyString(object instance, ExportColumnState visibleColumn)
		{
			// A null property value yields an empty cell rather than an error.
			string propertyAsString = string.Empty;
			object propertyValue = GetPropertyValue(instance, visibleColumn.PropertyPath);
			if (propertyValue != null)
			{
				propertyAsString = ConvertPropertyToString(propertyValue, visibleColumn);
			}
			return propertyAsString;
		}

		/// <summary>
		/// Resolves exactly one property name on the instance's runtime type; a dotted path is not
		/// followed. An unknown name throws ArgumentException, while a property whose value is null
		/// returns null.
		/// </summary>
		private object GetPropertyValue(object instance, string path)
		{
			object instanceObject = instance;
			Type t = instanceObject.GetType();
			PropertyInfo pi = t.GetProperty(path);
			if (pi is object)
			{
				instanceObject = pi.GetValue(instanceObject, null);
			}
			else
			{
				throw new ArgumentException("Properties path is not correct.");
			}

			return instanceObject;
		}

		private string ConvertPropertyToString(object propertyValue, ExportColumnState visibleColumn)
		{
			// Enums are written by their descriptions joined with ", "; a column converter, when
			// present, overrides that text but is skipped when ToString gives an empty string,
			// which then stays empty.
			string propertyAsString = propertyValue.ToString();

			if (propertyValue is Enum)
			{
				propertyAsString = (propertyValue as Enum).GetDescription(", ");
			}

			if (visibleColumn.HasPropertyConverter)
			{
				propertyAsString = string.IsNullOrEmpty(propertyValue.ToString()) ? string.Empty : ((System.Func<object, string>)visibleColumn.PropertyConverter).Invoke(propertyValue);
			}
			return propertyAsString;
		}

		private void CreateHeaders(ExportSettings settings, CsvExportData exportData)
		{
			// The first column's header id keys the cell that holds the file name without its
			// extension; SetCollumnStates always supplies fifteen columns, so this is not null
			// here.
			var firstVisibleColumn = settings.ColumnStates.FirstOrDefault();
			exportData.SetValue(Path.GetFileNameWithoutExtension(settings.Path), exportData.MainHeaderRecord, firstVisibleColumn.Header);

			foreach (var visibleColumn in settings.ColumnStates)
			{
				exportData.SetValue(visibleColumn.TranslatedHeader, exportData.ColumnHeaderRecord, visibleColumn.Header);
			}
		}
		private void SetCollumnStates(ExportSettings settings)
		{
			var columnStates = new List<ExportColumnState>();

			// The first argument is the header id used as the cell key; the last one, where given,
			// names a list property of PeCSVMembers, and the third then names a property of its
			// item type. The three SupportedCsvModes columns therefore share the same rows.
			columnStates.Add(CreateExportColumnState("DeviceNumber", "#", "DeviceNumber"));
			columnStates.Add(CreateExportColumnState("DeviceName", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_DeviceName, "NameOfStation"));
			columnStates.Add(CreateExportColumnState("DeviceType", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_DeviceType, "DeviceType"));
			columnStates.Add(CreateExportColumnState("DeviceIp", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_IpAdress, "DeviceIp"));
			columnStates.Add(CreateExportColumnState("DeviceMacAddress", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_MacAddress, "DeviceMacAddress"));
			columnStates.Add(CreateExportColumnState("DeviceRole", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_Role, "DeviceRole"));
			columnStates.Add(CreateExportColumnState("DeviceIOControllers", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_IoController, "ControllerName", "DeviceIOControllers"));
			columnStates.Add(CreateExportColumnState("DeviceVendorName", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_Vendor, "DeviceVendorName"));
			columnStates.Add(CreateExportColumnState("SupportedModes", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_SupportedModes, "ModeName", "SupportedCsvModes"));
			columnStates.Add(CreateExportColumnState("MinimumPauseTime", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_MinPauseTime, "MinPauseTime", "SupportedCsvModes"));
			columnStates.Add(CreateExportColumnState("TimeToOperate", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_TimeToOperate, "TimeToOperate", "SupportedCsvModes"));
			columnStates.Add(CreateExportColumnState("SleepMode", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_SleepMode, "SleepMode"));
			columnStates.Add(CreateExportColumnState("WakeUpMethood", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_WakeUpMethood, "WakeUpMethood"));
			columnStates.Add(CreateExportColumnState("Version", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_PeVersion, "Version"));
			columnStates.Add(CreateExportColumnState("SupportedCommands", Resources.Msg_DorroroCore_ProfiEnergyDevicesToCsvExporter_ColumnHeader_SupprtedCommands, "CommandName", "SupportedCsvCommands"));


			settings.ColumnStates = columnStates;
		}
		/// <summary>
		/// Optional arguments default to empty paths and the default column type, so a column is
		/// treated as a list column only when listPropertyPath is passed.
		/// </summary>
		private ExportColumnState CreateExportColumnState(string headerId, string translatedHeader, string propertyPath, string listPropertyPath = "", string conditionPropertyPath = "", ExportColumnType columnType = default(ExportColumnType))
		{
			var columnState = new ExportColumnState();
			columnState.Header = headerId;
			columnState.TranslatedHeader = translatedHeader;
			columnState.PropertyPath = propertyPath;
			columnState.ListPropertyPath = listPropertyPath;
			columnState.ConditionPropertyPath = conditionPropertyPath;
			columnState.ColumnType = columnType;
			return columnState;
		}
	}
}
