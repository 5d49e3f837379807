/*
 * Describes one energy-saving mode as a record of timings and consumption figures. Value is
 * read-only, while the attribute byte, the five uint times and the three float energy values are
 * all settable.
 */
namespace Dorroro.Domain.Interfaces
{
    public interface IPeEnergySavingMode
    {
        byte Value { get; }

        byte ModeAttributes { get; set; }

        uint TimeMinPause { get; set; }

        uint TimeToPause { get; set; }

        uint RegularTimeToOperate { get; set; }

        uint TimeMinLengthOfStay { get; set; }

        uint TimeMaxLengthOfStay { get; set; }

        float ModePowerConsumption { get; set; }

        float EnergyConsumptionToPause { get; set; }

        float EnergyConsumptionToOperate { get; set; }
    }
}
