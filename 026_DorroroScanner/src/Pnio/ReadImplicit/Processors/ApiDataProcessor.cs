/*
 * Handles replies to API-data read requests and adds their API numbers to the device that sent the
 * request. IsValid accepts a packet only when it checks out as an ApiData response and the
 * read-implicit processor manager holds a matching cyclic request for it. ProcessCyclicRecord then
 * takes the device from that request's parameters and adds one new API entry, made by the domain
 * factory, for each API in the record that the device does not already list.
 */
using System.Linq;
using Dorroro.Scanner.Infrastructure;
using Dorroro.Scanner.Pnio.ReadImplicit.Domain;
using PcapDotNet.Packets;
using PcapDotNet.Packets.PnioCm;

namespace Dorroro.Scanner.Pnio.ReadImplicit.Processors
{
    using Dorroro.Scanner.Utilities.Extensions;

    /// <summary>
    /// Process Responses to "ApiData" - Requests
    /// </summary>
    public class ApiDataProcessor : CyclicRecordProcessor
    {        
        /// <summary>
        /// Shared scanner state, used for three things: finding the pending cyclic request,
        /// reaching the domain factory and nothing else held here.
        /// </summary>
        private ScannerDataManager dataManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApiDataProcessor"/> class.
        /// </summary>
        /// <param name="dataManager">Data manager of the scannerworker</param>
        /// <param name="actions">Actions that are (not) executed</param>
        public ApiDataProcessor(ScannerDataManager dataManager, IReadImplicitActions actions)
            : base(actions)
        {
            this.dataManager = dataManager;
        }

        public override bool IsValid(Packet packet)
        {
            // The && short-circuits, so the cyclic-request lookup only runs for packets that
            // already validate as ApiData responses.
            return packet.Validate(ResponseTypes.ApiData) && this.dataManager.ProcessorManager.ReadImplicit.ContainsCyclicRequest(packet);
        }

        public override void ProcessCyclicRecord(Packet packet, Dorroro.Scanner.DataStructures.RequestTableEntry cyclicRequest, bool isOnDemand)
        {
            ApiDataRecord record = packet.ApiDataRecord();
            var device = cyclicRequest.Parameters.Device;

            // A packet that yields no ApiData record leaves the device unchanged.
            if (record != null)
            {
                foreach (var api in record.Apis)
                {
                    // Skips APIs the device already has, so a repeated response adds nothing.
                    // Example: the device lists API 0 and the record holds 0 and 5, so only an
                    // entry for 5 is created.
                    if (!device.ScannerApiEntries.Any(p => p.Api == api))
                    {
                        // The entry's Api is set before it is added to the device.
                        var apiEntry = this.dataManager.DomainFactory.CreateApiEntry();

                        apiEntry.Api = api;
                        device.AddApiEntry(apiEntry);
                    }
                }
            }
        }
    }
}
