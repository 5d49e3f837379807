/*
 * Lists measurement units, each described by its unit symbol, such as W or varh.
 */
namespace Dorroro.Domain.ProfiEnergy
{
  using Velteza.Common.Localization;

  [System.ComponentModel.TypeConverter(typeof(Velteza.Common.Localization.EnumDescriptionTypeConverter))]
  public enum MeasurementUnitEnum
  {
    /// <summary>
    /// None takes its text from the FriendlyDescriptions.None constant instead of a symbol literal.
    /// </summary>
    [LocalizedDescription(FriendlyDescriptions.None)]
    None = 0,

    [LocalizedDescription("W")]
    Watts = 1,

    [LocalizedDescription("var")]
    Var = 2,

    [LocalizedDescription("Wh")]
    WattHours = 3,

    [LocalizedDescription("varh")]
    VarHours = 4,

    [LocalizedDescription("V")]
    Volts = 5,

    [LocalizedDescription("A")]
    Amperes = 6
  }
}
