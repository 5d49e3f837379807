/*
 * Builds the analog channel view of a heating module, turning every input and output item of each
 * submodule into an AnalogDataViewModel and pairing each output with the input of its own
 * submodule that has the same per-direction position. Only these pairs go into Data, whose size is
 * chosen from the module ident number. The two-argument constructor runs CreateDataRepresentation;
 * after the parameterless one, Data stays null until that method is called.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Mvvm;
using ModulesInterop.ModuleTemplates.AnalogModule.ViewModels;
using ModulesInterop.ModuleTemplates.HeatingModule.Views;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.IoModuleRanges;

namespace ModulesInterop.ModuleTemplates.HeatingModule.ViewModels
{
	public class HeatingModuleViewModel : ModuleViewModelBase
	{
		/// <summary>
		/// All view models from the last CreateDataRepresentation, in AbsoluteDataIndex order; the
		/// list is replaced on each call.
		/// </summary>
		private List<AnalogDataViewModel> dataViewModels;

		private const int AnalogSize = 16;

		private AnalogDataCustomContainers data;

		/// <summary>
		/// Hardcoded IdentNumber for HCS4300 PoM9
		/// </summary>
		private const uint Hcs4300Pom9IdentNumber = 0x20;

		private const int Hcs4300Pom9Size = 3;

		/// <summary>
		/// Hardcoded IdentNumber for HCS4200 PoM16
		/// </summary>
		private const uint Hcs4200Pom16IdentNumber = 0x4220;

		private const int Hcs4200Pom16Size = 8;

		/// <summary>
		/// Hardcoded IdentNumber for HCS4200 PoM12
		/// </summary>
		private const uint Hcs4200Pom12IdentNumber = 0x4221;

		private const uint Hcs4200Pom12IdentNumberFlexible = 0x4223;

		private const int Hcs4200Pom12Size = 6;

		/// <summary>
		/// Hardcoded IdentNumber for HCS4200 PoM8
		/// </summary>
		private const uint Hcs4200Pom8IdentNumber = 0x4222;

		private const int Hcs4200Pom8Size = 4;

		private const int DefaultPomSize = 4;

		public HeatingModuleViewModel()
		{
		}

		public HeatingModuleViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
			: base(module, category)
		{
			CreateDataRepresentation();
		}

		public AnalogDataCustomContainers Data
		{
			get { return data; }
			private set
			{
				data = value;
				// Raising PropertyChanged lets bound views follow a rebuilt container.
				OnPropertyChanged("Data");
			}
		}

		public override IChannelViewModel GetChannelDataRepresentation(int index)
		{
			return Data.FindPair(index);
		}

		public override void CreateDataRepresentation()
		{
			IsExpandable = true;
			dataViewModels = new List<AnalogDataViewModel>();
			Data = new AnalogDataCustomContainers(GetAnalogSize(), true);
			int index = 0;
			// Gets one entry per view model, added in step with index, so entry n is the first
			// absolute index of the submodule that owns view model n; equal entries mean the same
			// submodule.
			var submoduleStartOfViewModel = new List<int>();

			foreach (Submodule submodule in Module.Module.Submodules)
			{
				var submoduleStart = index;
				// DataIndex restarts at 1 for the inputs and again for the outputs of each
				// submodule, while index keeps running. Example: a submodule with two inputs and
				// two outputs gets absolute 0, 1 (DataIndex 1, 2) and 2, 3 (DataIndex 1, 2), all
				// with start 0, so output 2 pairs with input 0.
				var inputDataIndex = 1;
				// Input is read up to InputDataSize, so it must hold at least that many items;
				// Output is read likewise up to OutputDataSize.
				for (int i = 0; i < submodule.IoDataInfo.InputDataSize; i++)
				{
					AddDataViewModels(submodule.IoDataInfo.Input[i], false, index, inputDataIndex);
					submoduleStartOfViewModel.Add(submoduleStart);
					index++;
					inputDataIndex++;
				}
                
				var outputDataIndex = 1;
				for (int i = 0; i < submodule.IoDataInfo.OutputDataSize; i++)
				{
					AddDataViewModels(submodule.IoDataInfo.Output[i], true, index, outputDataIndex);
					submoduleStartOfViewModel.Add(submoduleStart);
					index++;
					outputDataIndex++;
				}
			}

			// Outputs without a matching input, and unmatched inputs, are never added to Data. If
			// several submodules share a DataIndex, each output pairs with the input of its own submodule.
			foreach (var dataViewModel in dataViewModels)
			{
				if (dataViewModel.IsOutput)
				{
					var inputViewModel = dataViewModels.FirstOrDefault(p => !p.IsOutput && p.DataIndex == dataViewModel.DataIndex
						&& submoduleStartOfViewModel[p.AbsoluteDataIndex] == submoduleStartOfViewModel[dataViewModel.AbsoluteDataIndex]);
					if (inputViewModel != null)
					{
						Data.Add(inputViewModel, dataViewModel);
					}
				}
			}
		}

		/// <summary>
		/// Gives the size passed to AnalogDataCustomContainers: 0x4221 and 0x4223 both give 6, and
		/// any unlisted ident number gives 4.
		/// </summary>
		private int GetAnalogSize()
		{
			switch (Module.ModuleIdentNumber)
			{
				case Hcs4300Pom9IdentNumber:
					return Hcs4300Pom9Size;
				case Hcs4200Pom16IdentNumber:
					return Hcs4200Pom16Size;
				case Hcs4200Pom12IdentNumber:
				case Hcs4200Pom12IdentNumberFlexible:
					return Hcs4200Pom12Size;
				case Hcs4200Pom8IdentNumber:
					return Hcs4200Pom8Size;
				default:
					return DefaultPomSize;
			}
		}

		private void AddDataViewModels(DataItem dataItem, bool isOutput, int absoluteDataIndex, int dataIndex)
		{
			var dataViewModel = new AnalogDataViewModel(dataItem, isOutput, Module)
			{
				AbsoluteDataIndex = absoluteDataIndex,
				DataIndex = dataIndex
			};
			dataViewModels.Add(dataViewModel);
		}
	}
}
