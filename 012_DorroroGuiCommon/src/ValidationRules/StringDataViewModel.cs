/*
 * View model for one string value together with a range name, bounds and a validation message.
 * Every setter stores its value and raises a change notification under a literal property name, so
 * renaming a property also means changing its string. The constructor assigns through the
 * properties, so notifications are raised during construction too.
 */
using System.Windows.Controls;
using Velteza.Common.ViewModels;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class StringDataViewModel : ViewModelBase
    {
        private string data;

        private double min;
        private double max;

        private string rangeName;
        private string validationMessage;

        public StringDataViewModel(string data, string rangeName, double min, double max)
        {
            // ValidationMessage is not set here and stays null until a caller assigns it.
            this.Data = data;

            this.RangeName = rangeName;
            this.Min = min;
            this.Max = max;
        }
        public string Data
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
                OnPropertyChanged("Data");
            }
        }

        public string RangeName
        {
            get
            {
                return rangeName;
            }
            set
            {
                rangeName = value;
                OnPropertyChanged("RangeName");
            }
        }

        public string ValidationMessage
        {
            get
            {
                return validationMessage;
            }
            set
            {
                validationMessage = value;
                OnPropertyChanged("ValidationMessage");
            }
        }

        /// <summary>
        /// Min and Max are doubles, the same type as the Min and Max properties of
        /// StringLengthValidation.
        /// </summary>
        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
                OnPropertyChanged("Min");
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
                OnPropertyChanged("Max");
            }
        }
    }
}
