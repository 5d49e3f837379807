/*
 * Lets the user load, save, copy and paste module parameters from a toolbar, and counts each
 * action as a statistics record. Load and save are only published as events for other handlers.
 * Copy and paste work directly on the shared IIoCheckDataManager: copy stores cloned modules in
 * ParametersCopy, and paste later writes their parameter values back onto modules by position. The
 * paste command is only enabled when CanPasteParameters confirms that the stored copy lines up
 * with the current module list.
 */
using Prism.Events;
using Velteza.Common.ViewModels;
using ModulesInterop;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.IoCheckerControls.Properties;
using Velteza.UI.Common.Services.ViewModels;
using System.Windows;
using Domain = Dorroro.Domain;
using Dorroro.Common.Interfaces;
using Dorroro.Gui.Common.Events.IOCheck;

namespace Dorroro.IoCheckerControls.ViewModels
{
    public class ParametersToolbarViewModel : ViewModelBase
    {
        private readonly IEventAggregator eventAggregator;

        private ModulesInterop.IIoCheckerStateManager stateManager;

        private readonly IIoCheckDataManager dataManager;

        private readonly IPopupService popupService;

        private readonly IStatisticsManager statisticsManager;

        private RelayCommand loadParametersCommand;

        private RelayCommand saveParametersCommand;

        private RelayCommand copyParametersCommand;

        private RelayCommand pasteParametersCommand;

        /// <summary>
        /// StateManager is assigned through its property, so a property-changed notification is
        /// already raised during construction.
        /// </summary>
        public ParametersToolbarViewModel(IEventAggregator eventAggregator, IIoCheckerStateManager stateManager, IIoCheckDataManager dataManager, IPopupService popupService, IStatisticsManager statisticsManager)
        {
            this.statisticsManager = statisticsManager;
            this.eventAggregator = eventAggregator;
            StateManager = stateManager;
            this.dataManager = dataManager;
            this.popupService = popupService;
        }

        public IIoCheckerStateManager StateManager
        {
            get => stateManager;
            set
            {
                stateManager = value;
                OnPropertyChanged(nameof(StateManager));
            }
        }

        /// <summary>
        /// Each command is created on first access and then cached, so bindings always get the same
        /// instance. The load and save commands have no CanExecute predicate.
        /// </summary>
        public RelayCommand LoadParametersCommand => loadParametersCommand ?? (loadParametersCommand = new RelayCommand(delegate
        {
            LoadParameters();
        }));

        public RelayCommand SaveParametersCommand => saveParametersCommand ?? (saveParametersCommand = new RelayCommand(delegate
        {
            SaveParameters();
        }));

        /// <summary>
        /// Both predicates ignore the command parameter and read only the data manager's current
        /// selection and copy.
        /// </summary>
        public RelayCommand CopyParametersCommand => copyParametersCommand ?? (copyParametersCommand = new RelayCommand(delegate
        {
            CopyParameters();
        }, (object p) => CanCopyParameters()));

        public RelayCommand PasteParametersCommand => pasteParametersCommand ?? (pasteParametersCommand = new RelayCommand(delegate
        {
            PasteParameters();
        }, (object p) => CanPasteParameters()));

        private void LoadParameters()
        {
            statisticsManager.IncrementStatisticsRecord("IoCheck_Parameters_ToolBar_LoadParams");
            // Publishes with a null payload, so subscribers must not rely on the argument.
            eventAggregator.GetEvent<LoadParametersEvent>().Publish(null);
        }

        private void SaveParameters()
        {
            statisticsManager.IncrementStatisticsRecord("IoCheck_Parameters_ToolBar_SaveParameters");
            eventAggregator.GetEvent<SaveParametersEvent>().Publish(null);
        }

        private void CopyParameters()
        {
            statisticsManager.IncrementStatisticsRecord("IoCheck_Parameters_ToolBar_CopyParams");
            // SerializeParameters is set to true before each Clone and reset after it, so every
            // clone is taken with the flag on while the live modules end up with it off again.
            dataManager.SelectedModule.Module.SerializeParameters = true;
            List<Domain.IModule> list = new List<Domain.IModule>
            {
                dataManager.SelectedModule.Module.Clone()
            };
            // When the selected head is followed by a power module, that module is copied too, so
            // both are pasted together.
            if (IsEt200ProHead())
            {
                dataManager.Modules[1].Module.SerializeParameters = true;
                list.Add(dataManager.Modules[1].Module.Clone());
            }
            // For device ID 774 every other module is cloned as well, so the copy covers the whole
            // module list. This matches paste starting at position 0 for that device.
            if (dataManager.Device.DeviceID == 774L)
            {
                foreach (IoCheckerModule module in dataManager.Modules)
                {
                    if (module != dataManager.SelectedModule)
                    {
                        module.Module.SerializeParameters = true;
                        list.Add(module.Module.Clone());
                        module.Module.SerializeParameters = false;
                    }
                }
            }
            // The copy is sorted by ModuleIndex because paste walks it in order against
            // consecutive list positions. For example, a head at index 0 plus Modules[1] becomes
            // [0, 1], and paste compares them to list[0] and list[1].
            dataManager.ParametersCopy = list.OrderBy((Domain.IModule p) => p.ModuleIndex).ToList();
            // The selected module was cloned with its flag on and is reset only here, after the
            // whole list has been built.
            dataManager.SelectedModule.Module.SerializeParameters = false;
            if (IsEt200ProHead())
            {
                dataManager.Modules[1].Module.SerializeParameters = false;
            }
        }

        private bool IsEt200ProHead()
        {
            // All four conditions must hold: more than one module, a Head selection, device ID
            // 773, and a Power module at position 1. The Count check comes first, so Modules[1] is
            // never read on a single-module list.
            if (dataManager.Modules.Count > 1 && dataManager.SelectedModule.Category == IoCheckerModuleCategory.Head && dataManager.Device.DeviceID == 773 && dataManager.Modules[1].Category == IoCheckerModuleCategory.Power)
            {
                return true;
            }
            return false;
        }

        private bool CanCopyParameters()
        {
            // Copying needs a selected module that is not disabled. The paste predicate does not
            // check IsDisabled.
            if (dataManager.SelectedModule != null && !dataManager.SelectedModule.IsDisabled)
            {
                return true;
            }
            return false;
        }

        private bool CanPasteParameters()
        {
            // Paste is allowed only if at least one copied module meets a target with the same
            // ident number. In that target, every copied record index must resolve and every
            // copied TextId must exist.
            bool result = false;
            if (dataManager.SelectedModule == null)
            {
                return false;
            }
            if (dataManager.ParametersCopy == null)
            {
                return false;
            }
            // The start position is the selected module's index, or 0 for device ID 774. IndexOf
            // returns -1 when the selection is not in Modules, and the range check below rejects
            // that.
            int num = 774L != dataManager.SelectedModule.Device.DeviceID ? dataManager.Modules.IndexOf(dataManager.SelectedModule) : 0;
            List<IoCheckerModule> list = dataManager.Modules.ToList();
            if (num > list.Count || num < 0)
            {
                return false;
            }
            foreach (Domain.IModule item in dataManager.ParametersCopy)
            {
                // If the copy is longer than the remaining modules, the walk stops, and the items
                // checked so far decide the result.
                if (num >= list.Count)
                {
                    break;
                }
                Domain.IModule module = list[num].Module;
                // The position advances even when the ident numbers differ, so a mismatched module
                // does not shift the pairing of later copied modules.
                num++;
                if (module.ModuleIdentNumber != item.ModuleIdentNumber)
                {
                    continue;
                }
                result = true;
                try
                {
                    foreach (Domain.Gsdml.ConfigurationRecord record in item.ConfigurationRecords.Records)
                    {
                        // Single throws if the target has no record with that index, or more than
                        // one. The catch turns that into false.
                        Domain.Gsdml.ConfigurationRecord configurationRecord = module.ConfigurationRecords.Records.Single((Domain.Gsdml.ConfigurationRecord r) => r.Index == record.Index);
                        {
                            foreach (Domain.Gsdml.ModuleParameter parameter in record.Parameters)
                            {
                                // A single missing TextId in any matched module disables paste,
                                // even if earlier modules matched.
                                if (configurationRecord.Parameters.FirstOrDefault((Domain.Gsdml.ModuleParameter p) => p.TextId == parameter.TextId) == null)
                                {
                                    return false;
                                }
                            }
                            continue;
                        }
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Paste repeats the positional walk of CanPasteParameters with the same ident check. Values
        /// are copied only to parameters whose TextId matches, and target parameters that are not
        /// matched stay unchanged.
        /// </summary>
        private void PasteParameters()
        {
            statisticsManager.IncrementStatisticsRecord("IoCheck_Parameters_ToolBar_PasteParams");
            if (dataManager.SelectedModule == null || dataManager.ParametersCopy == null)
            {
                return;
            }
            // Uses the same start position as CanPasteParameters, so paste writes to exactly the
            // modules that the predicate checked.
            int num = 774L != dataManager.SelectedModule.Device.DeviceID ? dataManager.Modules.IndexOf(dataManager.SelectedModule) : 0;
            List<IoCheckerModule> list = dataManager.Modules.ToList();
            foreach (Domain.IModule item in dataManager.ParametersCopy)
            {
                if (num < list.Count)
                {
                    Domain.IModule module = list[num].Module;
                    num++;
                    if (module.ModuleIdentNumber != item.ModuleIdentNumber)
                    {
                        continue;
                    }
                    {
                        foreach (Domain.Gsdml.ConfigurationRecord record in item.ConfigurationRecords.Records)
                        {
                            // Single expects exactly one target record per copied index. Unlike
                            // the predicate, this loop has no catch around it.
                            Domain.Gsdml.ConfigurationRecord configurationRecord = module.ConfigurationRecords.Records.Single((Domain.Gsdml.ConfigurationRecord r) => r.Index == record.Index);
                            {
                                foreach (Domain.Gsdml.ModuleParameter parameter in record.Parameters)
                                {
                                    Domain.Gsdml.ModuleParameter target = configurationRecord.Parameters.FirstOrDefault((Domain.Gsdml.ModuleParameter p) => p.TextId == parameter.TextId);
                                    if (target != null)
                                    {
                                        target.Value = parameter.Value;
                                    }
                                }
                                continue;
                            }
                        }
                        continue;
                    }
                }
                // Only reached when the position has run past the module list, because every
                // in-range branch continues.
                break;
            }
            // The info popup is shown on every call that gets past the null check, including when
            // no ident number matched and nothing was written.
            popupService.ShowPopup(PopupSeverity.Info, Resources.Tooltip_IoCheckerControls_Views_ParametersToolbar_PasteParametersMessage, new Thickness(0.0, 158.0, 5.0, 0.0));
        }
    }
}
