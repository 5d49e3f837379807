/*
 * Lists measurement subcategories for power, energy and voltage values, each with a localized
 * description; None is zero.
 */
namespace Dorroro.Domain.ProfiEnergy
{
  /// <summary>
  /// This is the same TypeConverter registration as the categories use, so TypeDescriptor
  /// conversions go through EnumDescriptionTypeConverter.
  /// </summary>
  [System.ComponentModel.TypeConverter(typeof(Velteza.Common.Localization.EnumDescriptionTypeConverter))]
  public enum MeasurementSubCategoryEnum
  {
    /// <summary>
    /// None uses literal text with no resource type; every other member names a key in the
    /// Resources class.
    /// </summary>
    [Velteza.Common.Localization.LocalizedDescription("None")]
    None = 0,

    /// <summary>
    /// Power and energy are each split into active and reactive members, which gives four of the
    /// six nonzero values, numbered 1 to 4.
    /// </summary>
    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_ActivePower", typeof(Dorroro.Domain.Properties.Resources))]
    ActivePower = 1,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_ReactivePower", typeof(Dorroro.Domain.Properties.Resources))]
    ReactivePower = 2,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_ActiveEnergy", typeof(Dorroro.Domain.Properties.Resources))]
    ActiveEnergy = 3,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_ReactiveEnergy", typeof(Dorroro.Domain.Properties.Resources))]
    ReactiveEnergy = 4,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_NeutralConductorVoltage", typeof(Dorroro.Domain.Properties.Resources))]
    NeutralConductorVoltage = 5,

    [Velteza.Common.Localization.LocalizedDescription("Msg_ProfiEnergy_Measurement_SubCategory_PhaseVoltage", typeof(Dorroro.Domain.Properties.Resources))]
    PhaseVoltage = 6,
  }
}
