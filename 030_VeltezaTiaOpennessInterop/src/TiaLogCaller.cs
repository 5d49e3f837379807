/*
 * Holds the caller name passed to every logging call in the import manager.
 */
namespace Velteza.Tia.Openness.Interop
{
    public static class TiaLogCaller
    {
        public static string Name = "TIA";
    }
}
