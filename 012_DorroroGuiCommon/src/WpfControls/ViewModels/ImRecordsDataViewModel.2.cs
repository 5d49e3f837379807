/*
 * Presents the IM record of the assigned device. Setting Device decodes three support flags from
 * bits of IMSupported and wraps four text values of the record in StringDataViewModel instances
 * with fixed length limits. Each value gets a fresh instance on every non-null assignment.
 * Assigning null leaves the previous flags and instances as they were.
 */
using Dorroro.Domain;
using Dorroro.Gui.Common.ValidationRules;
using Velteza.UI.Common.ViewModels;

namespace Dorroro.Gui.Common.WpfControls.ViewModels
{
    public class ImRecordsDataViewModel : ViewModelBase
    {
        #region private Fields

        private IDevice device;

        private bool isIm1Supported;
        private bool isIm2Supported;
        private bool isIm3Supported;

        private StringDataViewModel function;
        private StringDataViewModel date;
        private StringDataViewModel description;
        private StringDataViewModel location;

        #endregion private Fields
        #region Public Constants
        
        /// <summary>
        /// Length limits, each passed as the last argument when the matching StringDataViewModel is
        /// created in UpdateImData.
        /// </summary>
        public const int FunctionLength = 32;
        public const int LocationLength = 22;
        public const int DateLength = 16;
        public const int DescriptionLength = 54;
        #endregion Public Constants
        #region Public Properties

        public IDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                // UpdateImData runs before the Device notification, so the flag and field
                // notifications are raised first.
                device = value;
                this.UpdateImData();
                OnPropertyChanged("Device");
            }
        }

        public bool IsIm1Supported
        {
            get
            {
                return isIm1Supported;
            }
            set
            {
                isIm1Supported = value;
                OnPropertyChanged("IsIm1Supported");
            }
        }

        public bool IsIm2Supported
        {
            get
            {
                return isIm2Supported;
            }
            set
            {
                isIm2Supported = value;
                OnPropertyChanged("IsIm2Supported");
            }
        }

        public bool IsIm3Supported
        {
            get
            {
                return isIm3Supported;
            }
            set
            {
                isIm3Supported = value;
                OnPropertyChanged("IsIm3Supported");
            }
        }

        public StringDataViewModel Function
        {
            get
            {
                return function;
            }
            set
            {
                function = value;
                OnPropertyChanged("Function");
            }
        }

        public StringDataViewModel Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
                OnPropertyChanged("Location");
            }
        }

        public StringDataViewModel Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
                OnPropertyChanged("Date");
            }
        }

        public StringDataViewModel Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged("Description");
            }
        }
        #endregion Public Properties

        #region Private Methods

        private void UpdateImData()
        {
            if (Device != null)
            {
                // Bits 1 to 3 map to IM1 to IM3, and bit 0 is not read. For example, IMSupported =
                // 6 (binary 110) sets IM1 and IM2 and leaves IM3 false.
                IsIm1Supported = (Device.IMRecord.IMSupported & 2) != 0;
                IsIm2Supported = (Device.IMRecord.IMSupported & 4) != 0;
                IsIm3Supported = (Device.IMRecord.IMSupported & 8) != 0;

                // Each call builds a new instance from the record value, a label resource, 0 and
                // the limit, and replaces the old one. Anything held in the previous instance is
                // not carried over.
                Function = new StringDataViewModel(Device.IMRecord.Function, Properties.Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Plant, 0, FunctionLength);
                Location = new StringDataViewModel(Device.IMRecord.Location, Properties.Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Location, 0, LocationLength);
                Date = new StringDataViewModel(Device.IMRecord.InstallationDate, Properties.Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Installation, 0, DateLength);
                Description = new StringDataViewModel(Device.IMRecord.Descriptor, Properties.Resources.Msg_DorroroGuiCommon_ViewModels_ImRecordsData_Comment, 0, DescriptionLength);
            }
        }
        #endregion Private Methods
    }
}
