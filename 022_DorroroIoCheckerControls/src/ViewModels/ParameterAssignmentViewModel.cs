/*
 * Pairs the modules of a loaded parameter set, held in Parameters, with the device's modules in
 * DataManager.Modules, then copies parameter values onto the matched device modules. Each
 * navigation to the view rebuilds Parameters sorted by slot, fills index gaps with disabled empty
 * slots and tries to pair every slot by index and ident number; a complete pairing is applied at
 * once. Otherwise the user picks a parameter module, sees device modules with the same ident
 * number flagged, and drags it onto one to link both sides. Applying, whether automatic or through
 * ApplyParametersEvent, copies the values, clears every link and selection, and moves the state
 * manager to ParameterAssigned.
 */
using ModulesInterop;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Dorroro.Common.Interfaces;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Dorroro.Gui.Common.Events.IOCheck;
using Dorroro.IoCheckerControls.Properties;
using Velteza.Common.ViewModels;
using Velteza.Gsdml.Domain;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Dorroro.IoCheckerControls.ViewModels
{
	public class ParameterAssignmentViewModel : ViewModelBase, INavigationAware

	{
		#region Constructor
		public ParameterAssignmentViewModel(IIoCheckerStateManager stateManager, 
											 IIoCheckDataManager dataManager,
											 IMessageBoxService messageBoxService,
											 IEventAggregator eventAggregator,
											 IContainerProvider container,
											 IIoTestModuleSettings ioTestModuleSettings,
											 ITopologyManager topologyManager)
		{
			StateManager = stateManager;
			Parameters = new System.Collections.ObjectModel.ObservableCollection<IoCheckerModule>();
			this.eventAggregator = eventAggregator;
			this.container = container;
			this.messageBoxService = messageBoxService;
            this.ioTestModuleSettings = ioTestModuleSettings;
            this.topologyManager = topologyManager;
            DataManager = dataManager;

			// Initialize runs after every dependency is stored, because the event subscription it
			// makes can later call ApplyParameters, which uses the data manager, state manager and
			// message box service.
			Initialize();
		}
		#endregion

		public IIoCheckerStateManager StateManager
		{
			get => stateManager;
			set
			{
				stateManager = value;
				OnPropertyChanged(nameof(StateManager));
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<IoCheckerModule> Parameters
		{
			get => parameters;
			set
			{
				parameters = value;
				OnPropertyChanged(nameof(Parameters));
			}
		}

		public IoCheckerModule SelectedModuleParameters
		{
			get => selectedModuleParameters;
			set
			{
				// Choosing a parameter module drops the device selection and flags each device
				// module with the same ident number as a possible match; setting null skips all of
				// this, which lets the two selection setters clear each other without recursing.
				selectedModuleParameters = value;

				if (selectedModuleParameters != null)
				{
					SelectedModule = null;
					FindPossibleMatches(false);
                
					SetSelectedModule(selectedModuleParameters);
				}

				OnPropertyChanged(nameof(SelectedModuleParameters));
			}
		}

		public IoCheckerModule SelectedModule
		{
			get => selectedModule;
			set
			{
				selectedModule = value;

				// While dragging, the drop target is set here without clearing
				// SelectedModuleParameters, so both selections are still present when StopDragging
				// assigns them; outside a drag, choosing a device module clears the parameter
				// selection and all match flags.
				if (selectedModule != null && !IsDragging)
				{
					SelectedModuleParameters = null;
					FindPossibleMatches(true);

					SetSelectedModule(selectedModule);
				}

				OnPropertyChanged(nameof(SelectedModule));
			}
		}

		public bool IsDragging
		{
			get => isDragging;
			set
			{
				isDragging = value;
				OnPropertyChanged(nameof(IsDragging));
			}
		}

		public IIoCheckDataManager DataManager
		{
			get => dataManager;
			set
			{
				dataManager = value;
				OnPropertyChanged(nameof(DataManager));
			}
		}

		public RelayPrmCommand<IoCheckerModule> ResetAssignmentCommand
		{
			get => resetAssignmentCommand;
			set
			{
				resetAssignmentCommand = value;
				OnPropertyChanged(nameof(ResetAssignmentCommand));
			}
		}

		private void Initialize()
		{
			// The command receives the clicked wrapper from either list; the event subscription
			// passes its bool payload straight to ApplyParameters, so true applies values and
			// false only resets and advances the state.
			ResetAssignmentCommand = new RelayPrmCommand<IoCheckerModule>(p => ResetModuleParametersAssignment(p));

			// Register to applay parameters event
			eventAggregator.GetEvent<ApplyParametersEvent>().Subscribe(ApplyParameters);
		}

		private void Update()
		{
			// Runs on each navigation to this view, so the list is rebuilt from the data manager's
			// current parameter set every time.
			SetModuleParameters(DataManager.ModuleParameters);
		}

		#region Sort and create module parameters
		private void SetModuleParameters(Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<IModule> moduleParameters)
		{
			int slotIndex = 0;

			// Sorting by ModuleIndex lets gaps be found by comparing each index with a running
			// counter that starts at the lowest index present.
			var orderedParameters = moduleParameters.OrderBy(p => p.ModuleIndex).ToList();
			Parameters.Clear();

			if (orderedParameters.Count > 0)
			{
				slotIndex = orderedParameters.First().ModuleIndex;
			}

			// Device-side match flags are set before the wrappers are built; they depend only on
			// which ident numbers the parameter set contains.
			MarkDisabledMatches(orderedParameters);

			foreach(var parselModule in orderedParameters)
			{
				// Example: indexes 0, 1 and 4 (count 3) give wrappers for 0 and 1, then empty
				// slots 2 and 3, then 4; the counter then continues at 5.
				slotIndex = CreateEmptySlots(moduleParameters, slotIndex, parselModule);

				IoCheckerModule module = new IoCheckerModule(parselModule, eventAggregator, container, ioTestModuleSettings, topologyManager);

                // A parameter module cannot be dragged when it sits at a non-zero index with
                // unknown category, or, checked after adding, when no device module shares its
                // ident number.
                if (parselModule.ModuleIndex != 0 && parselModule.Category == ModuleCategory.Unknown)
				{
					module.IsMatchDisabled = true;
				}

				Parameters.Add(module);
				slotIndex++;

				if (DataManager.Modules.All(p => p.Module.ModuleIdentNumber != module.Module.ModuleIdentNumber))
				{
					module.IsMatchDisabled = true;
				}
			}

            // Selecting the first entry flags its possible matches before the automatic pairing
            // attempt, which may apply and then clear the selection again.
            SelectedModuleParameters = Parameters.FirstOrDefault();
            AssignModuleConfigurations();
		}

		private int CreateEmptySlots(Velteza.PlatformDependent.Collections.SerializableCollections.SerializableCollection<IModule> moduleParameters, int moduleIndex, IModule currentParameters)
		{
			int i = moduleIndex;

			// The loop stops at the next real index and never passes moduleParameters.Count, so a
			// large jump adds few slots; e.g. indexes 0 and 10 (count 2) add slots 1 and 2 only
			// and return 3.
			for (; i <= moduleParameters.Count() && i != currentParameters.ModuleIndex; i++)
			{
				IModule slot = new Module();

				slot.Submodules.Add(new Submodule());
				slot.ModuleIndex = i;
				slot.ModuleName = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_EmptySlot;
				slot.ModuleDesc = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_EmptySlot;
				slot.Category = ModuleCategory.Unknown;

                // Empty slots use the constructor that also takes the device and state manager,
                // and are never draggable.
                var moduleSlot = new IoCheckerModule(DataManager.Device, slot, StateManager, eventAggregator, container, ioTestModuleSettings, topologyManager) { IsMatchDisabled = true };
				Parameters.Add(moduleSlot);
			}

			return i;
		}

		private void MarkDisabledMatches(List<IModule> orderedParameters)
		{
			// Flags device modules that cannot receive parameters: a non-zero index with unknown
			// category, or an ident number absent from the parameter set. The flag is only set
			// here, never cleared.
			foreach (var moduleLoaded in DataManager.Modules)
			{
				if (moduleLoaded.Module.ModuleIndex != 0 && moduleLoaded.Module.Category == ModuleCategory.Unknown)
				{
					moduleLoaded.IsMatchDisabled = true;
				}
				else if (orderedParameters.All(p => p.ModuleIdentNumber != moduleLoaded.Module.ModuleIdentNumber))
				{
					moduleLoaded.IsMatchDisabled = true;
				}
			}
		}

		/// <summary>
		/// Set the selected moduleViewModel behind the <see cref="selectedModule"/> in the <see cref="DataManager"/>
		/// </summary>
		/// <param name="selectedModule"><see cref="IoCheckerModule"/></param>
		public void SetSelectedModule(IoCheckerModule selectedModule)
		{
			// Null input leaves DataManager.SelectedModule unchanged; otherwise both branches
			// below store the given wrapper, whether or not it has a linked partner in Parameters.
			if (selectedModule != null)
			{
				IoCheckerModule parametersModule = null;

				if (selectedModule.ParametersModule != null)
					parametersModule = Parameters.FirstOrDefault(p => p.Module == selectedModule.ParametersModule);


				// Set the signal when module or parameterAssigned Module is selected
				if (parametersModule != null)
				{
					DataManager.SelectedModule = selectedModule;
				}

				// Selected slot without assigned module
				if (parametersModule == null)
				{
					DataManager.SelectedModule = selectedModule;
				}
			}
		}
		#endregion

		#region Module parameters
		private void AssignModuleParameters()
		{
			// Called on drop with the dragged parameter module and the target device module;
			// differing ident numbers only show a warning and change nothing.
			if (SelectedModuleParameters != null && SelectedModule != null)
			{
				if (SelectedModuleParameters.Module.ModuleIdentNumber == SelectedModule.Module.ModuleIdentNumber)
				{
					// One parameter module can be linked from several device modules, but its
					// back-link holds only one; if the target was linked before, the old parameter
					// wrapper is pointed at another device module still using it, or cleared if
					// none remains.
					if (SelectedModule.ParametersModule != null)
					{
						IoCheckerModule parametersModule = Parameters.FirstOrDefault(p => p.Module == SelectedModule.ParametersModule);
			
						var oldParameters = SelectedModule.ParametersModule;

						if (parametersModule != null)
						{
							var module = DataManager.Modules.FirstOrDefault(p => p != SelectedModule && p.ParametersModule == oldParameters);

							if (module == null)
							{
								parametersModule.ParametersModule = null;
							}
							else
							{
								parametersModule.ParametersModule = module.Module;
							}

							
						}
					}

					// Links both directions; the dragged parameter module's back-link is
					// overwritten with this target.
					SelectedModule.ParametersModule = SelectedModuleParameters.Module;
					SelectedModuleParameters.ParametersModule = SelectedModule.Module;
				}
				else
				{
					string header = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_DifferentModuleTitle;
					string message = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_DifferentModuleMsg;

					messageBoxService.ShowWarning(header, message);
				}
			}
		}

		private void AssignModuleConfigurations()
		{
			// Pairing is rebuilt from scratch: every device link is cleared, then each non-IoTest
			// wrapper is linked to the device module at the same ModuleIndex if their ident
			// numbers agree.
			bool allParametersAssigned = true;
			// Reset assignment

			foreach (var module in DataManager.Modules)
			{
				module.ParametersModule = null;
			}

			foreach (IoCheckerModule parameterModule in Parameters)
			{
				if (parameterModule.Category != IoCheckerModuleCategory.IoTest)
				{
					var module = DataManager.Modules.FirstOrDefault(m => m.Module.ModuleIndex == parameterModule.Module.ModuleIndex);

					if (module != null && parameterModule.Module.ModuleIdentNumber == module.Module.ModuleIdentNumber)
				{
					module.ParametersModule = parameterModule.Module;
					parameterModule.ParametersModule = module.Module;
					}
					else
					{
						allParametersAssigned = false;
					}
				}
			}

			// Check if all params are Assigned
			if (Parameters.Count != DataManager.Modules.Count)
			{
				// Even when every index matched, differing counts block the automatic apply; e.g.
				// three parameter entries against four device modules.
				allParametersAssigned = false;
			}
            
            if (allParametersAssigned)
			{
				// With a complete pairing the values are applied at once, which also clears the
				// links just made.
				ApplyParameters(true);
			}
		}

		private void ApplyModuleConfigurations()
		{
			if (DataManager.Modules != null)
			{
				foreach (var module in DataManager.Modules)
				{
					if (module.ParametersModule != null)
					{
						// The virtual submodule is chosen by Id among the device module's own
						// items; an Id the device lacks yields null.
						if (module.ParametersModule.SelectedVirtualSubmoduleItem != null)
						{
							module.SelectedVirtualSubmodule = module.Module.VirtualSubmoduleItems.FirstOrDefault(p => p.Id == module.ParametersModule.SelectedVirtualSubmoduleItem.Id);
						}

						if (module.ParametersModule.ConfigurationRecords != null)
						{
							foreach (var record in module.ParametersModule.ConfigurationRecords.Records)
							{
								int indexOfRecord = module.ParametersModule.ConfigurationRecords.Records.IndexOf(record);
								// A record is matched by both its Index and its position in the
								// list, so repeated Index values pair in order; Single throws if
								// the device has no record with that Index at that position.
								var parameters = module.Module.ConfigurationRecords.Records.Single(r => r.Index == record.Index && indexOfRecord == module.Module.ConfigurationRecords.Records.IndexOf(r));

								foreach (var parameter in record.Parameters)
								{
									var parametersText = parameters.Parameters.Where(p => p.TextId == parameter.TextId).ToList();
									var moduleParameter = parametersText.FirstOrDefault();

									// Values are matched by TextId; when several device parameters
									// share that TextId, the Id decides instead, and a parameter
									// with no match is skipped.
									if (parametersText.Count > 1)
									{
										moduleParameter = parameters.Parameters.FirstOrDefault(p => p.Id == parameter.Id);
									}

									if (moduleParameter != null)
									{
										moduleParameter.Value = parameter.Value;
									}
								}
							}
						}
					}
				}
			}
		}

		public void FindPossibleMatches(bool reset)
		{
			foreach (var current in DataManager.Modules)
			{
				// With reset false, SelectedModuleParameters must be non-null; each device module
				// is flagged true only when its ident number equals the selected parameter
				// module's, and false otherwise.
				if (!reset && current.Module.ModuleIdentNumber == SelectedModuleParameters.Module.ModuleIdentNumber)
				{
					current.IsPossibleMatch = true;
				}
				else
				{
					current.IsPossibleMatch = false;
				}
			}
		}
		#endregion

		#region Drag Drop methods
		public void StartDragging()
		{
			// A drag starts only from a selected parameter module that is not match-disabled;
			// otherwise StopDragging does nothing.
			if (SelectedModuleParameters != null && !SelectedModuleParameters.IsMatchDisabled)
			{
				IsDragging = true;
			}
		}

		public void StopDragging()
		{
			if (IsDragging)
			{
				// Assignment uses the two selections gathered during the drag; afterwards the
				// cursor override is cleared so the default cursor returns.
				AssignModuleParameters();
				IsDragging = false;
				Mouse.OverrideCursor = null;
			}
		}
		#endregion

		#region Apply or reset parameters
		private void ApplyParameters(bool apply)
		{
			if (apply)
			{
				// Values are copied while the links still exist; ResetParameterAssignment below
				// removes them.
				ApplyModuleConfigurations();

				string title = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_LoadParametersTitle;
				string message = Resources.Msg_IoCheckerControls_ViewModels_ParameterAssignment_LoadParametersMsg;

				messageBoxService.ShowInformation(title, message);
			}

			// Runs for both true and false, so a declined apply still clears links and selections
			// and sets the state to ParameterAssigned.
			ResetParameterAssignment();
			StateManager.State = IOCheckState.ParameterAssigned;
		}

		private void ResetParameterAssignment()
		{
			foreach(var module in DataManager.Modules)
			{
				module.ParametersModule = null;
			}

			foreach (var param in Parameters)
			{
				param.ParametersModule = null;
			}

			// Both selections end up null; with null values the setters skip their matching and
			// selection logic.
			SelectedModule = null;
			SelectedModuleParameters = null;
		}

		private void ResetModuleParametersAssignment(object parameter)
		{
			// Works from either side: the partner is looked up in Parameters and in
			// DataManager.Modules by the linked Module reference, and whichever holds it is
			// cleared along with the given wrapper.
			var module = parameter as IoCheckerModule;

			if (module != null && module.ParametersModule != null)
			{
				var paramModule = Parameters.FirstOrDefault(p => p.Module == module.ParametersModule);

				if (paramModule != null)
				{
					paramModule.ParametersModule = null;
				}

				var modul = DataManager.Modules.FirstOrDefault(p => p.Module == module.ParametersModule);

				if (modul != null)
				{
					modul.ParametersModule = null;
				}

				module.ParametersModule = null;
			}
		}
		#endregion

		///<inheritdoc cref="INavigationAware.IsNavigationTarget(NavigationContext)"/>
		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning true lets Prism reuse this instance for every navigation to the view
			// instead of creating a new one.
			return true;
		}

		///<inheritdoc cref="INavigationAware.OnNavigatedFrom(NavigationContext)"/>
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}

		///<inheritdoc cref="INavigationAware.OnNavigatedTo(NavigationContext)"/>
		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// Rebuilds the parameter list and retries automatic pairing each time the view is
			// shown.
			Update();
		}

		#region Private members
		/// <summary>
		/// Wrappers for the parameter set plus generated empty slots, ordered by slot index;
		/// SetModuleParameters clears and refills it.
		/// </summary>
		System.Collections.ObjectModel.ObservableCollection<IoCheckerModule> parameters;
		#endregion

		#region Private fields
		/// <summary>
		/// <see cref="IEventAggregator"/> needed for publishing and subscribing of events
		/// </summary>
		private readonly IEventAggregator eventAggregator;

		/// <summary>
		/// Module <see cref="IoCheckerModule"/> in <see cref="DataManager"/>.
		/// (That is the module from the Ioemulator or the device itself)
		/// </summary>
		private IoCheckerModule selectedModule;

		/// <summary>
		/// Selected module <see cref="IoCheckerModule"/> in <see cref="Parameters"/>.
		/// </summary>
		private IoCheckerModule selectedModuleParameters;

		/// <summary>
		/// Reference to <see cref="IIoCheckerStateManager"/> needed to controll the state machanism.
		/// </summary>
		private IIoCheckerStateManager stateManager;

		/// <summary>
		/// Wether the selected modulewrapped in a <see cref="IoCheckerModule"/> is being dragged
		/// </summary>
		private bool isDragging;

		/// <summary>
		/// Reference to <see cref="IMessageBoxService"/> needed to show a messagebox.
		/// </summary>
		private readonly IMessageBoxService messageBoxService;

        /// <summary>
        /// Reference to <see cref="IIoCheckDataManager"/> needed to get values from the submodule.
        /// </summary>
	    private IIoCheckDataManager dataManager;

		/// <summary>
		/// Reset module command.
		/// </summary>
		private RelayPrmCommand<IoCheckerModule> resetAssignmentCommand;

		/// <summary>
		/// Refence to prism ioc resolver <see cref="IContainerProvider"/>
		/// </summary>
		private readonly IContainerProvider container;

	    /// <summary>
	    /// Ref to Iotest settings <see cref="IIoTestModuleSettings"/>
	    /// </summary>
        private IIoTestModuleSettings ioTestModuleSettings;

        /// <summary>
        /// Topology manager <see cref="ITopologyManager"/>.
        /// </summary>
	    private ITopologyManager topologyManager;
		#endregion
	}
}
