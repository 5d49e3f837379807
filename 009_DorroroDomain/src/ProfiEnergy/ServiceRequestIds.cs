/*
 * Serializable list of PeServiceRequestId that turns raw ServiceRequestId packet values into
 * flagged entries and renders them as text. AddRange sets the flags from each byte, and ToString
 * depends on those flags through GetName, so entries without flags contribute empty names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorroro.Domain.ProfiEnergy.Extensions;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Domain;
using PcapDotNet.Packets.PnioCm.ProfiEnergy.Enums;
using Velteza.PlatformDependent.Collections.SerializableCollections;

namespace Dorroro.Domain.ProfiEnergy
{
    [Serializable]
    public class ServiceRequestIds : SerializableCollection<PeServiceRequestId>
    {
        /// <summary>
        /// Adds the service request ids a device named in its PE_Identify answer. Ids from 0xD0 on
        /// are manufacturer specific, other ids without a known service are reserved.
        /// </summary>
        public void AddRange(IEnumerable<ServiceRequestId> requestIds)
        {
            // Each input id appends one entry with no duplicate check, so passing the same id
            // twice lists it twice.
            foreach (var requestId in requestIds)
            {
                var id = (EServiceRequestId)requestId.Value;
                Add(new PeServiceRequestId
                {
                    Value = requestId.Value,
                    IsStartPause = id == EServiceRequestId.StartPause,
                    IsEndPause = id == EServiceRequestId.EndPause,
                    IsQueryModes = id == EServiceRequestId.QueryModes,
                    IsPemStatus = id == EServiceRequestId.PemStatus,
                    IsPeIdentify = id == EServiceRequestId.PeIdentify,
                    IsQueryVersion = id == EServiceRequestId.QueryVersion,
                    IsQueryMeasurement = id == EServiceRequestId.QueryMeasurement,
                    IsInfoSleepModeWol = id == EServiceRequestId.InfoSleepModeWol,
                    IsGoSleepModeWol = id == EServiceRequestId.GoSleepModeWol,
                    IsManufacturerSpecific = requestId.Value >= 0xD0,
                    IsReserved = requestId.Value < 0xD0 && !Enum.IsDefined(typeof(EServiceRequestId), id)
                });
            }
        }

        /// <summary>
        /// Sorts by Value without reordering the collection and joins the names with \n; the seed
        /// check avoids a leading newline. Example: values 3 and 1 print the name for 1, a newline,
        /// then the name for 3. An empty first name leaves the seed empty, so the next name follows
        /// without a newline.
        /// </summary>
        public override string ToString()
        {
            var names = this.OrderBy(m => m.Value).Select(m => m.GetName()).ToList();
            return names.Aggregate(string.Empty, (c, n) => c + (string.IsNullOrEmpty(c) ? n : "\n" + n));
        }
    }
}
