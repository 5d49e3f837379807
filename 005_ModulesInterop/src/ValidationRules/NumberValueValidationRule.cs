/*
 * WPF validation rule that accepts a number between Min and Max and takes either a comma or a dot
 * as the decimal separator.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace ModulesInterop.ValidationRules
{
  public class NumberValueValidationRule : ValidationRule
  {
    /// <summary>
    /// Both bounds default to 0, so until they are set only 0 passes the range check.
    /// </summary>
    private double min;
    private double max;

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

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // value can be string or double
      ValidationResult result = new ValidationResult(true, Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsValid);
      if (value != null)
      {
        // The input is tried with every comma turned into a dot, then with every dot turned into a
        // comma, each parsed in the current culture; "3,5" becomes "3.5" and "3,5", and whichever
        // suits the culture's separator gives 3.5.
        var xValue = value.ToString().Replace(',', '.');
        var yValue = value.ToString().Replace('.', ',');
        double intValue;
        if (double.TryParse(xValue, NumberStyles.Float, CultureInfo.CurrentCulture, out intValue) || double.TryParse(yValue, NumberStyles.Float, CultureInfo.CurrentCulture, out intValue))
        {
          // Bounds are inclusive, so a value equal to Min or Max is valid.
          if (intValue < Min || intValue > Max)
          {
            result = new ValidationResult(false, Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsOutside);
          }
        }
        else
        {
          result = new ValidationResult(false, Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsInvalid);
        }

      }
      else
      {
        result = new ValidationResult(false, Properties.Resources.Msg_ModuleInterop_ValidationRules_NumberValue_ValueIsInvalid);
      }
      return result;
    }
  }
}
