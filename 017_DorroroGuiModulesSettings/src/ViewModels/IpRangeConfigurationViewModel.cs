/*
 * Represents one IP range row, with an active flag and start and end addresses held as strings, as
 * a view model that validates itself. Each setter raises an errors-changed notification and then a
 * property-changed notification for its own property, so bound views re-check validation and
 * refresh. Validation runs the chain from CreateValidationRules: a range rule over the start and
 * end properties, closed by an end rule. GetPropertySnapshot supplies the current start and end
 * values, keyed by property name, for that chain to read.
 */
using Dorroro.Gui.Modules.Settings.Properties;
using Velteza.Common.Base;
using Velteza.Common.DesignPatterns.Validation;
using Velteza.Common.DesignPatterns.Validation.GenericRules;
using Velteza.Common.Interfaces;
using Velteza.UI.Common.Commands;
using System.Collections.Generic;

namespace Dorroro.Gui.Modules.Settings.ViewModels
{
    public class IpRangeConfigurationViewModel : ViewModelWithValidation
    {
        private bool isActive;

        public IpRangeConfigurationViewModel(ILanguageManager languageManager) : base(languageManager)
        {
        }

        /// <summary>
        /// Gets or sets the IsActive
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                OnErrorsChanged("IsActive");
                OnPropertyChanged("IsActive");
            }
        }
        private string startIp;
        public string StartIpAddress
        {
            get { return startIp; }
            set
            {
                startIp = value;
                OnErrorsChanged("StartIpAddress");
                OnPropertyChanged("StartIpAddress");
            }
        }
        private string endIp;
        public string EndIpAddress
        {
            get { return endIp; }
            set
            {
                endIp = value;
                OnErrorsChanged("EndIpAddress");
                OnPropertyChanged("EndIpAddress");
            }
        }
        public override IValidationRule CreateValidationRules()
        {
            // The range rule is given the property names as strings, and these must match the
            // snapshot keys so the rule can find both addresses.
            return new IpRangeValidationRule("StartIpAddress", "EndIpAddress", Resources.Tooltip_DorroroSettings_Views_SubnetScanControlVM_InvalidIpRange)
                                                        .RegisterNext(new EndValidationRule());
        }
        public override IDictionary<string, object> GetPropertySnapshot()
        {
            // The keys come from nameof and match the names passed to the range rule. IsActive is
            // left out of the snapshot, so it is not part of the range check.
            return new Dictionary<string, object>
            {
                { nameof(StartIpAddress), StartIpAddress },
                { nameof(EndIpAddress), EndIpAddress }
            };
        }
    }
}
