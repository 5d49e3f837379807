/*
 * Builds a motor starter module's view from the bit-level IO data of its submodules. Each bit item
 * becomes a MotorStarterDataViewModel in AllInputs or AllOutputs, and fixed bit-offset tables
 * select the switch, check, safety, trip-reset, input-module-present and motor-current subsets.
 * The module constructor runs CreateDataRepresentation, which sets up the trip-reset timer, reads
 * the fail-safe kind from the order number, and then builds inputs before outputs. The LED
 * properties look up inputs by bit offset on each read. The trip-reset command drives the
 * trip-reset output true and lets a one-shot 384 ms timer set it back to false.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using Dorroro.Domain;
using Dorroro.Domain.Gsdml;
using Velteza.Gsdml.Domain;
using Velteza.Scanner.Domain.Utils;
using Dorroro.Gui.Common.Commands;

namespace ModulesInterop.ModuleTemplates.MotorStarterModule.ViewModels
{
    public class MotorStarterViewModel : ModuleViewModelBase
    {
        #region Fields

        private ObservableCollection<MotorStarterDataViewModel> dataViewModels;
        private ObservableCollection<MotorStarterDataViewModel> allOutputs;
        private ObservableCollection<MotorStarterDataViewModel> allInputs;
        private MotorStarterCurrentItems motorCurrent;
        private bool isInnerFailSafe;
        private ObservableCollection<MotorStarterDataViewModel> switchOutputs;
        private ObservableCollection<MotorStarterDataViewModel> checkOutputs;
        private ObservableCollection<MotorStarterDataViewModel> switchInputs;
        private ObservableCollection<MotorStarterDataViewModel> safetyInputs;
        private RelayCommand tripResetCommand;
        private MotorStarterDataViewModel tripReset;
        /// <summary>
        /// One-shot timer that ends the trip-reset pulse; created in CreateDataRepresentation.
        /// </summary>
        private Timer tripResetChangeTimer;
        private MotorStarterDataViewModel inputModulePresent;

        /// <summary>
        /// Values are matched against each item's BitOffset; the order of SwitchInputOffsets also
        /// sets the order of SwitchInputs: bit 6, then 5, 4, 7.
        /// </summary>
        private static readonly int[] SwitchInputOffsets = { 6, 5, 4, 7 };
        private static readonly int[] SafetyInputOffsets = { 27 };
        private static readonly int[] InputModuleInputOffsets = { 21 };

        private static readonly int[] SwitchOutputOffsets = { 0, 1 };
        private static readonly int[] CheckOutputOffsets = { 7 };

        /// <summary>
        /// Only input bits at these offsets are gathered for MotorCurrent.
        /// </summary>
        private static readonly int[] CurrentOffsets = { 8, 9, 10, 11, 12 };
        private static readonly int[] TripResetOffsets = { 3 };
        #endregion

        /// <summary>
        /// Builds nothing: the collections stay null until CreateDataRepresentation runs.
        /// </summary>
        public MotorStarterViewModel()
        {
        }

        public MotorStarterViewModel(IoCheckerModule module, IoCheckerModuleCategory category)
            : base(module, category)
        {
            CreateDataRepresentation();
        }

        #region Properties

        public ObservableCollection<MotorStarterDataViewModel> AllOutputs
        {
            get { return allOutputs; }
            set
            {
                allOutputs = value;
                OnPropertyChanged("AllOutputs");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> SwitchOutputs
        {
            get { return switchOutputs; }
            set
            {
                switchOutputs = value;
                OnPropertyChanged("SwitchOutputs");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> CheckOutputs
        {
            get { return checkOutputs; }
            set
            {
                checkOutputs = value;
                OnPropertyChanged("CheckOutputs");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> AllInputs
        {
            get { return allInputs; }
            set
            {
                allInputs = value;
                OnPropertyChanged("AllInputs");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> SwitchInputs
        {
            get { return switchInputs; }
            set
            {
                switchInputs = value;
                OnPropertyChanged("SwitchInputs");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> SafetyInputs
        {
            get { return safetyInputs; }
            set
            {
                safetyInputs = value;
                OnPropertyChanged("SafetyInputs");
            }
        }

        public MotorStarterDataViewModel TripReset
        {
            get { return tripReset; }
            set
            {
                tripReset = value;
                OnPropertyChanged("TripReset");
            }
        }

        public MotorStarterDataViewModel InputModulePresent
        {
            get { return inputModulePresent; }
            set
            {
                inputModulePresent = value;
                OnPropertyChanged("InputModulePresent");
            }
        }

        public ObservableCollection<MotorStarterDataViewModel> DataViewModels
        {
            get { return dataViewModels; }
            set
            {
                dataViewModels = value;
                OnPropertyChanged("DataViewModels");
            }
        }

        /// <summary>
        /// Searched on every read and not cached; returns null when no input has this offset.
        /// Offsets 27, 6, 5, 4 and 7 below are the same bits that SafetyInputs and SwitchInputs
        /// select.
        /// </summary>
        public MotorStarterDataViewModel ErLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 2); }
        }

        public MotorStarterDataViewModel MtLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 3); }
        }

        public MotorStarterDataViewModel AppLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 1); }
        }

        public MotorStarterDataViewModel ManLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 14); }
        }

        public MotorStarterDataViewModel FdiLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 27); }
        }

        public MotorStarterDataViewModel Di3LedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 6); }
        }

        public MotorStarterDataViewModel Di2LedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 5); }
        }

        public MotorStarterDataViewModel Di1LedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 4); }
        }

        public MotorStarterDataViewModel LcLedState
        {
            get { return AllInputs.FirstOrDefault(p => p.BitOffset == 7); }
        }

        public MotorStarterCurrentItems MotorCurrent
        {
            get { return motorCurrent; }
            set
            {
                motorCurrent = value;
                OnPropertyChanged("MotorCurrent");
            }
        }

        public RelayCommand TripResetCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                return tripResetCommand ?? (tripResetCommand = new RelayCommand(p => TripResetChange()));
            }
        }

        public bool IsInnerFailSafe
        {
            get { return isInnerFailSafe; }
            set
            {
                isInnerFailSafe = value;
                OnPropertyChanged("IsInnerFailSafe");
            }
        }
        #endregion

        #region Methods

        public override void CreateDataRepresentation()
        {
            // AutoReset false makes each Start raise Elapsed once, 384 ms later.
            tripResetChangeTimer = new Timer(384) { AutoReset = false };
            tripResetChangeTimer.Elapsed += TripResetChangeTimerElapsed;
            IsExpandable = true;
            ResolveSafety();

            CreateDataViewModels();
        }

        private void ResolveSafety()
        {
            // Uses the character at index 10 of the order number; 'C' or 'D' there marks an inner
            // fail-safe module. The order number needs at least 11 characters, or the index
            // throws.
            IsInnerFailSafe = (Module.Module.OrderNumber[10] == 'C' || Module.Module.OrderNumber[10] == 'D');
        }

        private void CreateDataViewModels()
        {
            // Recreated on each call, so a repeated build starts from empty lists.
            AllInputs = new ObservableCollection<MotorStarterDataViewModel>();
            AllOutputs = new ObservableCollection<MotorStarterDataViewModel>();

            DataViewModels = new ObservableCollection<MotorStarterDataViewModel>();

            CreateDataSets();
        }

        private void CreateDataSets()
        {
            // Inputs are built first, and AddBitDataItems rebuilds every subset from both lists
            // after each data item, so the output subsets are built from a still-empty AllOutputs
            // until the output pass runs.
            CreateInputDataSets();
            CreateOutputDataSets();
        }

        private void CreateInputDataSets()
        {
            foreach (var submodule in Module.Module.Submodules)
            {
                // ModuleInOut becomes In for each input item and is overwritten to Out by the
                // output pass, so it ends as Out if any output data exists, In if only inputs, and
                // unchanged if neither.
                for (int i = 0; i < submodule.IoDataInfo.InputDataSize; i++)
                {
                    AddDataViewModels(submodule.IoDataInfo.Input[i], false);
                    ModuleInOut = IoTestModuleInOut.In;
                }
            }
        }

        private void CreateOutputDataSets()
        {
            foreach (var submodule in Module.Module.Submodules)
            {
                for (int i = 0; i < submodule.IoDataInfo.OutputDataSize; i++)
                {
                    AddDataViewModels(submodule.IoDataInfo.Output[i], true);
                    ModuleInOut = IoTestModuleInOut.Out;
                }
            }
        }

        private void AddDataViewModels(DataItem dataItem, bool isOutput)
        {
            // Data items with no bit items add nothing and trigger no subset rebuild.
            if (dataItem.BitDataItems.Count > 0)
            {
                AddBitDataItems(dataItem, isOutput);
            }
        }

        private void AddBitDataItems(DataItem dataItem, bool isOutput)
        {
            // Holds only this data item's current bits, so MotorCurrent comes from the last input
            // data item that has any of them.
            var currentDataItems = new List<BitDataItem>();
            foreach (var bitDataItem in dataItem.BitDataItems)
            {
                var dataViewModel = new MotorStarterDataViewModel(dataItem, bitDataItem, isOutput, Module);
                if (isOutput)
                {
                    AllOutputs.Add(dataViewModel);
                }
                else
                {
                    AllInputs.Add(dataViewModel);
                }

                // Output bits are never treated as current bits, even at offsets 8 to 12.
                if (!isOutput && CurrentOffsets.Contains(bitDataItem.BitOffset))
                {
                    currentDataItems.Add(bitDataItem);
                }
            }

            // All subsets are rebuilt from the full lists after every data item with bits; the
            // rebuild after the last such item is the one that remains.
            var switchOutputDataItems =
                        AllOutputs.Where(p => SwitchOutputOffsets.Contains(p.BitOffset));
            SwitchOutputs = new ObservableCollection<MotorStarterDataViewModel>();
            foreach (var switchOutputDataItem in switchOutputDataItems)
            {
                // Output bits named "Reserved" are excluded from the switch outputs only; they
                // stay in AllOutputs.
                if (!switchOutputDataItem.BitDataItem.TextId.Equals("Reserved"))
                    SwitchOutputs.Add(switchOutputDataItem);
            }


            CheckOutputs = new ObservableCollection<MotorStarterDataViewModel>(
                AllOutputs.Where(p => CheckOutputOffsets.Contains(p.BitOffset)));

            var switchInputDataItems =
                        AllInputs.Where(p => SwitchInputOffsets.Contains(p.BitOffset)).ToList();
            // Example: inputs at offsets 4, 5, 6, 7 are sorted by their position in the offset
            // table, giving 6, 5, 4, 7.
            SwitchInputs = new ObservableCollection<MotorStarterDataViewModel>(switchInputDataItems.OrderBy(
                                  p => SwitchInputOffsets.ToList().IndexOf(p.BitOffset)));

            SafetyInputs = new ObservableCollection<MotorStarterDataViewModel>(
                AllInputs.Where(p => SafetyInputOffsets.Contains(p.BitOffset)));

            // Null if no output has bit offset 3.
            TripReset = AllOutputs.FirstOrDefault(p => TripResetOffsets.Contains(p.BitOffset));

            InputModulePresent = AllInputs.FirstOrDefault(p => InputModuleInputOffsets.Contains(p.BitOffset));
            if (currentDataItems.Any())
            {
                // Replaced only when this data item has current bits, so a later item without them
                // keeps the earlier value.
                MotorCurrent = new MotorStarterCurrentItems(dataItem, currentDataItems, Module);
            }
        }

        private void TripResetChange()
        {
            // Stop then Start restarts the countdown, so pressing again within 384 ms keeps the
            // bit true until 384 ms after the last press.
            TripReset.DataValue = true;
            tripResetChangeTimer.Stop();
            tripResetChangeTimer.Start();
        }

        private void TripResetChangeTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // No SynchronizingObject is set, so this runs on a thread-pool thread, not the UI
            // thread.
            TripReset.DataValue = false;
            tripResetChangeTimer.Stop();
        }

        #endregion
    }
}
