/*
 * Plain data record for one supported measurement: identifier, accuracy domain and class, and
 * range, with no change notification.
 */
namespace Dorroro.Domain.ProfiEnergy
{
    using Velteza.Scanner.Domain.Interfaces;

    public class PeMeasurementIdObject : IPeMeasurementIdObject
    {
        public ushort Id { get; set; }

        public byte AccuracyDomain { get; set; }

        public byte AccuracyClass { get; set; }

        public float Range { get; set; }
    }
}
