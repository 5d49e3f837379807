/*
 * Backs the subnet scan editor: a list of subnet entries plus one edit buffer of address, mask and
 * gateway that mirrors the selected entry. Init loads the list from the SubnetIpRanges option or
 * falls back to one default entry. Edits go to the buffer and are validated by a rule chain. When
 * editing ends, the mask is checked for a large range, valid fields are written into the selected
 * entry and invalid ones are reverted. UpdateOptions filters, orders and validates the entries and
 * writes them back to the same option.
 */
using Dorroro.Gui.Modules.Settings.Extensions;
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.DesignPatterns.Validation.GenericRules;
using Velteza.Common.Interfaces;
using Velteza.Scanner.Domain.Configuration;
using Velteza.UI.Common.Commands;
using Velteza.UI.Common.Services;
using Velteza.UI.Common.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    public class SubnetScanControlViewModel : ViewModelWithValidation
    {
        #region Private Fields
        private readonly IOptionsManagerV2 optionsManager;
        private readonly IMessageBoxService messageBoxService;
        private ICommand addNewCommand;
        private ICommand copyCommand;
        private ICommand pasteCommand;
        private ICommand deleteCommand;
        private string ipAddress;
        private string subnetMask;
        private string gateWay;
        private bool isEditing;
        private IValidationRule internalValidator;
        /// <summary>
        /// Detached clone taken at copy time; later edits to the source entry do not reach it.
        /// </summary>
        SubnetConfigurationModel copiedSubnet;
        SubnetConfigurationModel selectedSubnet;
        private ObservableCollection<SubnetConfigurationModel> subnetConfigurations;
        #endregion

        #region Constructor
        public SubnetScanControlViewModel(IOptionsManagerV2 optionsManager, IMessageBoxService messageBoxService, ILanguageManager languageManager)
            : base(languageManager)
        {
            this.optionsManager = optionsManager;
            this.messageBoxService = messageBoxService;

            Init();
        }
        #endregion

        #region Public Properties
        public ICommand AddNewCommand
        {
            // Adding is enabled only while the list holds fewer than 99 entries.
            get { return addNewCommand ?? (addNewCommand = new RelayCommand(_ => AddNewSubnet(), _ => SubnetConfigurations.Count < 99)); }
        }
        public ICommand CopyCommand
        {
            get { return copyCommand ?? (copyCommand = new RelayCommand(_ => CopySubnet(), _ => SelectedSubnet != null)); }
        }
        public ICommand PasteCommand
        {
            get { return pasteCommand ?? (pasteCommand = new RelayCommand(_ => PasteSubnet(), _ => copiedSubnet != null)); }
        }
        public ICommand DeleteCommand
        {
            // Needs a selection and at least two entries, so deleting never empties the list.
            get { return deleteCommand ?? (deleteCommand = new RelayCommand(_ => DeleteSubnet(), _ => SelectedSubnet != null && SubnetConfigurations.Count > 1)); }
        }
        public string IpAddress 
        { 
            get => ipAddress; 
            set 
            { 
                ipAddress = value; 
                OnErrorsChanged(nameof(IpAddress));
                OnPropertyChanged(nameof(IpAddress)); 
            }
        }
        public string SubnetMask
        {
            get => subnetMask;
            set
            {
                subnetMask = value;
                OnErrorsChanged(nameof(SubnetMask));
                OnPropertyChanged(nameof(SubnetMask));
            }
        }
        public string GateWay
        {
            get => gateWay;
            set
            {
                gateWay = value;
                OnErrorsChanged(nameof(GateWay));
                OnPropertyChanged(nameof(GateWay));
            }
        }
        public bool IsEditing
        {
            get => isEditing;
            set
            {
                // Commits only on the switch from editing to not editing. The range check runs
                // first so a cancelled mask is restored before UpdateValues copies it, and both
                // steps read SelectedSubnet, so an entry must be selected while editing.
                if(isEditing && !value)
                {
                    CheckSubnetRange();
                    UpdateValues();
                }
                isEditing = value;
                OnPropertyChanged(nameof(IsEditing));
            }
        }
        public SubnetConfigurationModel SelectedSubnet
        {
            get => selectedSubnet;
            set
            {
                selectedSubnet = value;
                // A null selection, as after delete, leaves the buffer holding the last entry's
                // values.
                if(selectedSubnet != null)
                {
                    IpAddress = selectedSubnet.IpAddress;
                    SubnetMask = selectedSubnet.SubnetMask;
                    GateWay = selectedSubnet.GateWay;
                }
                OnPropertyChanged(nameof(SelectedSubnet));
            }
        }
        public ObservableCollection<SubnetConfigurationModel> SubnetConfigurations
        {
            get => subnetConfigurations;
            set
            {
                subnetConfigurations = value;
                OnPropertyChanged(nameof(SubnetConfigurations));
            }
        }
        #endregion

        #region Private Methods

        private void Init()
        {
            // The chain is built once and reused by IsSubnetConfigurationValid for stored entries.
            internalValidator = CreateValidationRules();

            Result<List<ScannerIpRangeConfiguration>> result = optionsManager.GetOptionValue<List<ScannerIpRangeConfiguration>>("SubnetIpRanges");

            ObservableCollection<SubnetConfigurationModel> subnets;
            // Any failed read yields one active default entry instead of an empty list.
            if (!result.IsSuccess)
            {
                //default configuration
                subnets = new ObservableCollection<SubnetConfigurationModel>();
                subnets.Add(new SubnetConfigurationModel()
                {
                    IsActive = true,
                    IpAddress = "192.168.0.1",
                    SubnetMask = "255.255.255.0",
                    GateWay = "0.0.0.0"
                });
            }
            else
            {
                subnets = result.Value.Select(s => s.ConvertToSubnetConfigurationModel()).ToObservableCollection();
            }
            SubnetConfigurations = subnets;
        }

        private void CheckSubnetRange()
        {
            // An invalid mask is left for UpdateValues to revert, so no warning is shown for it.
            if (HasPropertyErrors(nameof(SubnetMask))) return;

            string[] subnetMaskSegments = SubnetMask.Split('.');

            if (subnetMaskSegments[2].Equals("255")) return;

            //Display warning
            MessageBoxResult warningResult = messageBoxService.ShowConfirmation(
                    Resources.Msg_DorroroSettings_Views_SubnetScanControlVM_BigSubnetTitle_Dialog,
                    Resources.Msg_DorroroSettings_Views_SubnetScanControlVM_BigSubnetMessage_Dialog,
                    Resources.Msg_DorroroSettings_Views_SubnetScanControlVM_BigSubnetOkButton_Dialog,
                    Resources.Msg_DorroroSettings_Views_SubnetScanControlVM_BigSubnetCancelButton_Dialog,
                    MessageBoxImage.Exclamation);

            // Only Cancel restores the stored mask; any other answer keeps the new one.
            if (warningResult == MessageBoxResult.Cancel)
                SubnetMask = SelectedSubnet.SubnetMask;
        }

        private void AddNewSubnet()
        {
            // New entries are active but not selected; the default address differs from the one
            // Init uses.
            SubnetConfigurationModel subnet = new SubnetConfigurationModel()
            {
                IsActive = true,
                IpAddress = "192.168.0.0",
                SubnetMask = "255.255.255.0",
                GateWay = "0.0.0.0"
            };
            SubnetConfigurations.Add(subnet);
        }

        private void CopySubnet()
        {
            copiedSubnet = SelectedSubnet.CreateCopy();
        }

        private void PasteSubnet()
        {
            // Each paste adds a fresh clone, so repeated pastes give independent entries.
            SubnetConfigurations.Add(copiedSubnet.CreateCopy());
        }

        private void DeleteSubnet()
        {
            SubnetConfigurations.Remove(SelectedSubnet);
            // Clears the selection because the removed entry is no longer in the list, which also
            // disables copy and delete.
            SelectedSubnet = null;
        }

        /// <summary>
        /// Per field, a value without validation errors is written into the selected entry, and an
        /// erroneous one is replaced in the buffer by the entry's stored value, so the entry never
        /// receives text that failed validation.
        /// </summary>
        private void UpdateValues()
        {
            if (!HasPropertyErrors(nameof(IpAddress)))
                SelectedSubnet.IpAddress = IpAddress;
            else
                IpAddress = SelectedSubnet.IpAddress;

            if (!HasPropertyErrors(nameof(SubnetMask)))
                SelectedSubnet.SubnetMask = SubnetMask;
            else
                SubnetMask = SelectedSubnet.SubnetMask;

            if (!HasPropertyErrors(nameof(GateWay)))
                SelectedSubnet.GateWay = GateWay;
            else
                GateWay = SelectedSubnet.GateWay;
        }

        public void UpdateOptions()
        {
            // Drops entries with an empty field, then puts active ones first: false sorts before
            // true, and OrderBy keeps the original order within each group. It skips entries
            // failing the rule chain, converts the rest, and removes duplicates by the scanner
            // type's equality. The edit buffer is not read, so only values already committed by
            // UpdateValues are saved.
            List<ScannerIpRangeConfiguration> ipAdreesses = SubnetConfigurations.Where(s => !string.IsNullOrEmpty(s.IpAddress) && !string.IsNullOrEmpty(s.SubnetMask) && !string.IsNullOrEmpty(s.GateWay)).OrderBy(s => !s.IsActive).Where(IsSubnetConfigurationValid).Select(s => s.ConvertToScannerIpRangeConfiguration()).Distinct().ToList();

            optionsManager.SetOptionValue("SubnetIpRanges", ipAdreesses, false);
        }

        private bool IsSubnetConfigurationValid(SubnetConfigurationModel subnet)
        {
            // Keys match GetPropertySnapshot, so the same rules, written against the view model's
            // property names, can check a stored entry instead of the buffer.
            var propertySnapshot = new Dictionary<string, object>
            {
                { nameof(IpAddress), subnet.IpAddress },
                { nameof(SubnetMask), subnet.SubnetMask },
                { nameof(GateWay), subnet.GateWay }
            };

            var errorList = new List<string>();
            // All three properties are checked into one list; any message marks the entry invalid.
            internalValidator.Process(propertySnapshot, nameof(IpAddress), errorList, true);
            internalValidator.Process(propertySnapshot, nameof(SubnetMask), errorList, true);
            internalValidator.Process(propertySnapshot, nameof(GateWay), errorList, true);

            return !errorList.Any();
        }

        #endregion

        #region Base Overrides
        public override IDictionary<string, object> GetPropertySnapshot()
        {
            return new Dictionary<string, object>
            {
                { nameof(IpAddress), IpAddress },
                { nameof(SubnetMask), SubnetMask },
                { nameof(GateWay), GateWay }
            };
        }
        public override IValidationRule CreateValidationRules()
        {
            // Chain order: address not zero, address format, mask not zero, mask format, gateway
            // format, then the end rule. The gateway has no not-zero rule, unlike the address and
            // mask.
            var firstRule = new IpAddressNotZeroValidationRule(nameof(IpAddress), true, Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP);
            firstRule
                .RegisterNext(new IpAddressValidationRule(nameof(IpAddress), true, Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIP))
                .RegisterNext(new IpAddressNotZeroValidationRule(nameof(SubnetMask), true, Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidSM))
                .RegisterNext(new SubnetMaskValidationRule(nameof(SubnetMask), true, Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidSM))
                .RegisterNext(new IpAddressValidationRule(nameof(GateWay), true, Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidGW))
                .RegisterNext(new EndValidationRule());
            return firstRule;
        }
        #endregion
    }
}
