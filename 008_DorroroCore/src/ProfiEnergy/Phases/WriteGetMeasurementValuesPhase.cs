/*
 * Writes a request for the values of the measurement ids the device supports, limited to a fixed
 * set of 22 ids. The request bytes are built on each Progress call from the ids that are both
 * supported and still in RemainingIds. The phase and its direct successor are skipped when
 * ProfiEnergyData is missing, when no query-measurement service is listed, or when no id
 * qualifies.
 */
using System.Collections.Generic;
using System.Linq;
using PcapDotNet.Packets.PnioCm.ProfiEnergy;
using Dorroro.Common.Interfaces;
using Dorroro.Common.Logging;
using Dorroro.Core.ProfiEnergy.Domain;
using Dorroro.Domain;
using Velteza.Common.Base;

namespace Dorroro.Core.ProfiEnergy.Phases
{
    internal class WriteGetMeasurementValuesPhase : WriteServiceRequestPhase
    {
        /// <summary>
        /// Holds the same 22 ids as the set that PeContext copies into RemainingMeasurementIds.
        /// </summary>
        private static readonly HashSet<ushort> MeasurementIds = new HashSet<ushort>
        {
            1,
            2,
            3,
            4,
            5,
            6,
            7,
            8,
            9,
            13,
            14,
            15,
            16,
            17,
            18,
            19,
            20,
            21,
            210,
            211,
            212,
            213
        };

        /// <summary>
        /// Each phase instance starts with its own copy of MeasurementIds, and gets it again from
        /// ResetRemainingIds when a run ends. This class reads the list but never removes entries
        /// from it.
        /// </summary>
        internal List<ushort> RemainingIds;

        /// <summary>
        /// The empty command is never written: Progress replaces it before calling the base, and
        /// the base's Process sets the byte at index 7, which needs a longer array.
        /// </summary>
        public WriteGetMeasurementValuesPhase(ICommunicationManager communicationManager) :
            base(communicationManager, new byte[0])
        {
            ResetRemainingIds();
        }

        /// <summary>
        /// Makes every id of MeasurementIds remaining again, so the next run asks for all of them.
        /// </summary>
        internal void ResetRemainingIds()
        {
            RemainingIds = new List<ushort>(MeasurementIds);
        }


        public override void Progress(Result result, IDevice device)
        {
            DorroroLogger.Debug("WriteGetMeasurementValuesPhase");
            if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Any(s => s.IsQueryMeasurement))
            {
                DorroroLogger.Debug("Supported ids: " +
                                    string.Join(",", device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Select(m => m.Id)));
                DorroroLogger.Debug("Remaining ids: " + string.Join(",", RemainingIds));
                // Keeps the supported order and drops ids outside RemainingIds; for supported ids
                // 1, 13 and 50 with all ids remaining, the request asks for 1 and 13.
                var idsToRead = device.ProfiEnergyData.Measurement.SupportedMeasurementIds.Select(m => m.Id).ToList().Where(RemainingIds.Contains).ToList();
                DorroroLogger.Debug("Ids to read: " + string.Join(",", idsToRead));
                if (idsToRead.Any())
                {
                    Command = GetMeasurementValues.GetWriteRequest(idsToRead);
                    base.Progress(result, device);
                }
                else
                {
                    NextPhase.NextPhase.Progress(result, device);
                }
            }
            else
            {
                // A missing ProfiEnergyData skips without this log line, and so does a non-empty
                // list that has no query-measurement service.
                if (device.ProfiEnergyData != null && device.ProfiEnergyData.ServiceRequestIds.Count == 0)
                {
                    DorroroLogger.Debug("WriteGetMeasurementValuesPhase - device.ProfiEnergyData.ServiceRequestIds is empty.");
                }
                DorroroLogger.Debug("WriteGetMeasurementValuesPhase - skipping this Write and Read phase because there are no ServiceRequestIds with IsQueryMeasurement");
                NextPhase.NextPhase.Progress(result, device);
            }
        }
    }
}
