/*
 * Exposes a device's identification and maintenance (IM) record for editing. Assigning Device
 * copies the record's support flags into the IsIm properties. It also wraps four record text
 * fields in new StringDataViewModel instances, each with a label resource and one of the public
 * length constants. These wrappers are rebuilt on every Device assignment, so bindings see new
 * objects rather than changed ones.
 */
using Dorroro.Domain;
using Dorroro.Gui.Common.Properties;
using Dorroro.Gui.Common.ValidationRules;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class ImRecordsDataViewModel : ViewModelBase
    {
        private IDevice device;
        private bool isIm1Supported;
        private bool isIm2Supported;
        private bool isIm3Supported;
        private StringDataViewModel function;
        private StringDataViewModel date;
        private StringDataViewModel description;
        private StringDataViewModel location;

        /// <summary>
        /// Passed as the last argument of the matching StringDataViewModel, for example 32 for the
        /// function field.
        /// </summary>
        public const int FunctionLength = 32;
        public const int LocationLength = 22;
        public const int DateLength = 16;
        public const int DescriptionLength = 54;

        public IDevice Device
        {
            get => device;
            set
            {
                device = value;
                // The wrappers are rebuilt before PropertyChanged for Device is raised, so
                // listeners already see the new values.
                UpdateImData();
                OnPropertyChanged("Device");
            }
        }

        public bool IsIm1Supported
        {
            get => isIm1Supported;
            set
            {
                isIm1Supported = value;
                OnPropertyChanged("IsIm1Supported");
            }
        }

        public bool IsIm2Supported
        {
            get => isIm2Supported;
            set
            {
                isIm2Supported = value;
                OnPropertyChanged("IsIm2Supported");
            }
        }

        public bool IsIm3Supported
        {
            get => isIm3Supported;
            set
            {
                isIm3Supported = value;
                OnPropertyChanged("IsIm3Supported");
            }
        }

        public StringDataViewModel Function
        {
            get => function;
            set
            {
                function = value;
                OnPropertyChanged("Function");
            }
        }

        public StringDataViewModel Location
        {
            get => location;
            set
            {
                location = value;
                OnPropertyChanged("Location");
            }
        }

        public StringDataViewModel Date
        {
            get => date;
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public StringDataViewModel Description
        {
            get => description;
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// A null device leaves the previous flags and wrappers in place. A non-null device must
        /// implement IPnInterfaceBase, otherwise the cast throws InvalidCastException.
        /// </summary>
        private void UpdateImData()
        {
            if (Device != null)
            {
                IsIm1Supported = ((IPnInterfaceBase)device).ImRecord.IsIm1Supported;
                IsIm2Supported = ((IPnInterfaceBase)device).ImRecord.IsIm2Supported;
                IsIm3Supported = ((IPnInterfaceBase)device).ImRecord.IsIm3Supported;

                // Each field gets 0 as its third argument and its own length constant as the
                // fourth.
                Function = new StringDataViewModel(
                    Device.IMRecord.Function,
                    Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Plant,
                    0,
                    FunctionLength);
                Location = new StringDataViewModel(
                    Device.IMRecord.Location,
                    Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Location,
                    0,
                    LocationLength);
                Date = new StringDataViewModel(
                    Device.IMRecord.InstallationDate,
                    Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Installation,
                    0,
                    DateLength);
                Description = new StringDataViewModel(
                    Device.IMRecord.Descriptor,
                    Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Comment,
                    0,
                    DescriptionLength);
            }
        }
    }
}
