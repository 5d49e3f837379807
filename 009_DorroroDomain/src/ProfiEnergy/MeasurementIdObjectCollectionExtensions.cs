namespace Dorroro.Domain.ProfiEnergy
{
    using System.Collections.Generic;
    using System.Linq;
    using PcapDotNet.Packets.PnioCm.ProfiEnergy;
    using Velteza.PlatformDependent.Collections.SerializableCollections;
    using Velteza.Scanner.Domain.Interfaces;

    /// <summary>
    /// Takes the measurement ids of a Get_Measurement_List answer into a device's measurement data.
    /// </summary>
    public static class MeasurementIdObjectCollectionExtensions
    {
        public static void AddRange(this SerializableCollection<IPeMeasurementIdObject> measurementIds, IEnumerable<MeasurementIdObject> measurementIdObjects)
        {
            // Each parsed id is copied into a new PeMeasurementIdObject with its id, accuracy and
            // range, so no packet object is kept. A null sequence throws.
            measurementIds.AddItems(measurementIdObjects.Select(m => new PeMeasurementIdObject
            {
                Id = m.Id,
                AccuracyDomain = m.AccuracyDomain,
                AccuracyClass = m.AccuracyClass,
                Range = m.Range
            }));
        }
    }
}
