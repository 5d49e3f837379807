/*
 * Unknown has value 0, so a new TiaPort defaults to it.
 */
namespace Velteza.Tia.Openness.Interop.Enums
{
    public enum MediumPortTypeEnum
    {
        Unknown,
        Copper,
        FiberOptic
    }
}
