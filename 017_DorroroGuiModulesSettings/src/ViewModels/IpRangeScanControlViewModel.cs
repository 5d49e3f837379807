/*
 * Edits a list of IP range rows that is loaded from, and saved back to, the "ScannerIpRanges"
 * option. Selecting a row copies its start and end into this view model's own StartIpAddress and
 * EndIpAddress, which are validated here. When IsEditing changes from true to false, each valid
 * value is written back to the selected row and each invalid one is reverted to the row's value.
 * Commands add, copy, paste and delete rows. UpdateOptions filters the rows, puts active rows
 * first, validates each row with the chain built in Init, converts them, drops duplicates and
 * stores the result.
 */
using Dorroro.Gui.Modules.Settings.Extensions;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.DesignPatterns.Validation.GenericRules;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Domain.Configuration;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Utils.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    public class IpRangeScanControlViewModel : ViewModelWithValidation
    {
        private readonly IOptionsManagerV2 optionsManager;

        private ICommand addNewCommand;
        /// <summary>
        /// Gets the Add New Command
        /// </summary>
        public ICommand AddNewCommand
        {
            get
            {
                if (addNewCommand == null)
                {
                    // Add stays enabled while there are fewer than 99 rows. With 98 rows it is
                    // enabled; after the 99th row is added it is disabled.
                    addNewCommand = new RelayCommand(_ => AddNewIpRange(), _ => IpRangeConfigurations.Count < 99);
                }
                return addNewCommand;
            }
        }
        private ICommand copyCommand;
        /// <summary>
        /// Gets the Copy Command
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new RelayCommand(_ => CopyIpRange(), _ => SelectedIpRange != null);
                }
                return copyCommand;
            }
        }
        private ICommand pasteCommand;
        /// <summary>
        /// Gets the Paste Command
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                if (pasteCommand == null)
                {
                    // Paste is enabled only after a copy. copiedIpRange is never cleared, so the
                    // same copy can be pasted any number of times.
                    pasteCommand = new RelayCommand(_ => PasteIpRange(), _ => copiedIpRange != null);
                }
                return pasteCommand;
            }
        }
        private ICommand deleteCommand;
        /// <summary>
        /// Gets the Delete Command
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    // Delete needs a selected row and more than one row in the list, so this
                    // command never leaves the list empty.
                    deleteCommand = new RelayCommand(_ => DeleteIpRange(), _ => SelectedIpRange != null && IpRangeConfigurations.Count > 1);
                }
                return deleteCommand;
            }
        }
        private string startIpAddress;
        public string StartIpAddress
        {
            get { return startIpAddress; }
            set
            {
                startIpAddress = value;
                OnErrorsChanged("StartIpAddress");
                OnPropertyChanged("StartIpAddress");
            }
        }
        private string endIpAddress;
        public string EndIpAddress
        {
            get { return endIpAddress; }
            set
            {
                endIpAddress = value;
                OnErrorsChanged("EndIpAddress");
                OnPropertyChanged("EndIpAddress");
            }
        }
        private bool isEditing;
        public bool IsEditing
        {
            get { return isEditing; }
            set
            {
                // Values are pushed only on a true-to-false change, so setting false twice applies
                // them once. UpdateValues reads SelectedIpRange, so a row must be selected when
                // editing ends.
                if (isEditing && !value)
                {
                    UpdateValues();
                }
                isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }

        /// <summary>
        /// This is a separate instance of the rule chain, used to check rows that are not bound to
        /// the edit fields when the options are saved.
        /// </summary>
        private IValidationRule internalValidator;

        private IpRangeConfigurationViewModel copiedIpRange;

        private IpRangeConfigurationViewModel selectedIpRange;
        public IpRangeConfigurationViewModel SelectedIpRange
        {
            get { return selectedIpRange; }
            set
            {
                selectedIpRange = value;
                // A null selection, such as after a delete, leaves the edit fields holding their
                // last values.
                if (selectedIpRange != null)
                {
                    StartIpAddress = selectedIpRange.StartIpAddress;
                    EndIpAddress = selectedIpRange.EndIpAddress;
                }
                OnPropertyChanged("SelectedIpRange");
            }
        }

        private ObservableCollection<IpRangeConfigurationViewModel> ipRangeConfigurations;
        public ObservableCollection<IpRangeConfigurationViewModel> IpRangeConfigurations
        {
            get { return ipRangeConfigurations; }
            set
            {
                ipRangeConfigurations = value;
                OnPropertyChanged("IpRangeConfigurations");
            }
        }

        public IpRangeScanControlViewModel(IOptionsManagerV2 optionsManager, ILanguageManager languageManager) : base(languageManager)
        {
            this.optionsManager = optionsManager;
            Init();
        }

        private void Init()
        {
            // The validator is built before any rows are loaded, because UpdateOptions relies on
            // it later.
            internalValidator = CreateValidationRules();

            var storedValue = optionsManager.GetOptionValue<List<ScanByIpRangeConfiguration>>("ScannerIpRanges");
            // If the stored option cannot be read, the list is seeded with one active default
            // range.
            if (!storedValue.IsSuccess)
            {
                IpRangeConfigurations = new ObservableCollection<IpRangeConfigurationViewModel>();
                IpRangeConfigurations.Add(new IpRangeConfigurationViewModel(LanguageManager)
                {
                    IsActive = true,
                    StartIpAddress = "192.168.0.1",
                    EndIpAddress = "192.168.0.254",
                });
            }
            else
            {
                // Otherwise each stored configuration is converted into a row view model.
                IpRangeConfigurations = storedValue.Value.Select(s => s.ConvertToIpRangeConfigurationModel(LanguageManager)).ToObservableCollection();
            }
        }

        private void AddNewIpRange()
        {
            var newIpRange = new IpRangeConfigurationViewModel(LanguageManager)
            {
                IsActive = true,
                StartIpAddress = "192.168.0.1",
                EndIpAddress = "192.168.0.254",
            };
            IpRangeConfigurations.Add(newIpRange);
        }

        private void CopyIpRange()
        {
            // The copy is taken when Copy runs, so later edits to the selected row do not change
            // what gets pasted.
            copiedIpRange = SelectedIpRange.CreateCopy();
        }

        private void PasteIpRange()
        {
            // Each paste makes a fresh copy, so pasting twice adds two separate row instances.
            IpRangeConfigurations.Add(copiedIpRange.CreateCopy());
        }
        private void DeleteIpRange()
        {
            IpRangeConfigurations.Remove(SelectedIpRange);
            // Clearing the selection disables Copy and Delete until another row is picked.
            SelectedIpRange = null;
        }

        private void UpdateValues()
        {
            // Start and end are handled separately. For example, a valid start with an invalid end
            // writes the start to the row and resets the end field to the row's stored end.
            if (!HasPropertyErrors("StartIpAddress"))
            {
                SelectedIpRange.StartIpAddress = StartIpAddress;
            }
            else
            {
                StartIpAddress = SelectedIpRange.StartIpAddress;
            }

            if (!HasPropertyErrors("EndIpAddress"))
            {
                SelectedIpRange.EndIpAddress = EndIpAddress;
            }
            else
            {
                EndIpAddress = SelectedIpRange.EndIpAddress;
            }
        }

        public void UpdateOptions()
        {
            // Rows with an empty start or end are dropped. OrderBy(!IsActive) sorts false before
            // true, so active rows come first while keeping their relative order. Rows are then
            // validated, converted, and de-duplicated using the converted type's equality.
            var ipRanges = IpRangeConfigurations
                                .Where(s => !string.IsNullOrEmpty(s.StartIpAddress) && !string.IsNullOrEmpty(s.EndIpAddress))
                                .OrderBy(s => !s.IsActive)
                                .Where(s => IsIpRangeConfigurationValid(s))
                                .Select(s => s.ConvertToScannerIpRangeConfiguration())
                                .Distinct()
                                .ToList();
            optionsManager.SetOptionValue("ScannerIpRanges", ipRanges, false);
        }

        private bool IsIpRangeConfigurationValid(IpRangeConfigurationViewModel ipRange)
        {
            // The snapshot uses the same keys as GetPropertySnapshot, so the rule chain reads this
            // row's values instead of the edit fields.
            Dictionary<string, object> ipRangeSnapshot = new Dictionary<string, object>
            {
                { nameof(IpRangeConfigurationViewModel.StartIpAddress), ipRange.StartIpAddress },
                { nameof(IpRangeConfigurationViewModel.EndIpAddress), ipRange.EndIpAddress },
            };
            List<string>  errorProperties= new List<string>();
            // The chain runs once for each property. Any error is added to errorProperties, and
            // the row counts as valid only if both runs add nothing.
            internalValidator.Process(ipRangeSnapshot, nameof(IpRangeConfigurationViewModel.StartIpAddress), errorProperties, true);
            internalValidator.Process(ipRangeSnapshot, nameof(IpRangeConfigurationViewModel.EndIpAddress), errorProperties, true);
            return !errorProperties.Any();
        }

        public override IDictionary<string, object> GetPropertySnapshot()
        {
            return new Dictionary<string, object>
            {
                { nameof(StartIpAddress), StartIpAddress },
                { nameof(EndIpAddress), EndIpAddress }
            };
        }

        public override IValidationRule CreateValidationRules()
        {
            // The chain checks start for not-zero and then for address format, does the same for
            // end, and closes with the end rule. startUpRule is the head of the chain, which is
            // why it is returned.
            var startUpRule = new IpAddressNotZeroValidationRule(nameof(StartIpAddress),
                                                                 true,
                                                                 Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP);
            startUpRule.RegisterNext(new IpAddressValidationRule(nameof(StartIpAddress),
                                                                 true,
                                                                 Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP))
                       .RegisterNext(new IpAddressNotZeroValidationRule(nameof(EndIpAddress),
                                                                        true,
                                                                        Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP))
                        .RegisterNext(new IpAddressValidationRule(nameof(EndIpAddress),
                                                                  true,
                                                                  Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP))
                        .RegisterNext(new EndValidationRule());

            return startUpRule;
        }
    }
}
