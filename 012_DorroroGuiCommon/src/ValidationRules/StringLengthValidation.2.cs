/*
 * Validates text length against an upper limit: a string passes only when its length is strictly
 * below Max. With Max 10, a 9-character string passes and a 10-character one fails, as does null.
 * The error message is built from RangeName in lowercase and Max. These properties can be set in
 * XAML or pushed in by MinMaxRange.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Dorroro.Gui.Common.Properties;

namespace Dorroro.Gui.Common.ValidationRules
{
    public class StringLengthValidation : ValidationRule
    {
        private double min;
        private double max;
        private string rangeName;

        public double Min
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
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
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //validation result ist true if validation is okay.
            var result = new ValidationResult(true, Resources.Tooltip_DorroroGuiCommon_ValidationRules_StringLength_Valid);

            bool valid = false;

            // The cast requires a string or null; a value of any other type throws
            // InvalidCastException.
            string strValue = (System.String)value;

            if (strValue != null)
            {
                if (strValue.Length < this.Max)
                {
                    valid = true;
                }
            }

            if (valid == false)
            {
                // RangeName must be set before a failing value arrives, because it is lowercased
                // here.
                var message = string.Format(Resources.Tooltip_DorroroGuiCommon_ValidationRules_StringLength_Invalid, RangeName.ToLower(CultureInfo.InvariantCulture), Max);
                result = new ValidationResult(false, message);
            }

            return result;
        }
    }
}
