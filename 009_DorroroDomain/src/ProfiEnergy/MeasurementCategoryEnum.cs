/*
 * Lists PROFIenergy measurement categories with localized descriptions; the values run from 0 to
 * 5.
 */
namespace Dorroro.Domain.ProfiEnergy
{
  /// <summary>
  /// Registers EnumDescriptionTypeConverter as this enum's TypeConverter, so TypeDescriptor
  /// conversions use it instead of the default enum converter.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(Velteza.Common.Localization.EnumDescriptionTypeConverter))]
  public enum MeasurementCategoryEnum
  {
    /// <summary>
    /// Only Unknown gives literal text with no resource type; the other members give a key into the
    /// Resources class.
    /// </summary>
    [Velteza.Common.Localization.LocalizedDescription("Unknown")]
    Unknown = 0,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_Category_Power", typeof(Dorroro.Domain.Properties.Resources))]
    Power = 1,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_Category_Energy", typeof(Dorroro.Domain.Properties.Resources))]
    Energy = 2,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_Category_Voltage", typeof(Dorroro.Domain.Properties.Resources))]
    Voltage = 3,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_Category_Current", typeof(Dorroro.Domain.Properties.Resources))]
    Current = 4,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_Category_PowerFactor", typeof(Dorroro.Domain.Properties.Resources))]
    PowerFactor = 5,
  }
}
