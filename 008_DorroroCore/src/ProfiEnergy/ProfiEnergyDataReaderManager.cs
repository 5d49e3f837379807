/*
 * Starts an asynchronous PROFIenergy read for one device by asking the injected factory for a
 * state machine and starting it on that device. Devices already being read, devices known not to
 * support PROFIenergy and devices without modules are skipped without any request. The IsReading
 * flag is set here, before the machine starts, and cleared by EndState, so it guards against
 * overlapping reads. An optional timer cancels the machine after the timeout, while ReadData
 * itself returns right away.
 */
namespace Dorroro.Core.ProfiEnergy
{
    using Dorroro.Common.Interfaces;
    using Dorroro.Core.ProfiEnergy.Domain;
    using Dorroro.Core.ProfiEnergy.Interfaces;
    using Dorroro.Domain;
    using System;
    using System.Threading;

    /// <summary>
    /// Reads the PROFIenergy data of devices.
    /// </summary>
    internal class ProfiEnergyDataReaderManager : IProfiEnergyDataReaderManager
    {
        private readonly IReadPeDataStateFactory stateFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfiEnergyDataReaderManager"/> class.
        /// </summary>
        /// <param name="phaseFactory">Which phases should be executed.</param>
        public ProfiEnergyDataReaderManager(IReadPeDataStateFactory phaseFactory)
        {
            this.stateFactory = phaseFactory ?? throw new ArgumentNullException(nameof(phaseFactory));
        }

        /// <inheritdoc/>
        public void ReadData(IDevice device, bool readMeasurementData = true, int timeoutInMs = 10000)
        {
            if (device.ProfiEnergyData.IsReading)
            {
                return;
            }

            if (device.ProfiEnergyData.IsProfiEnergyChecked && !device.ProfiEnergyData.IsProfiEnergySupported)
            {
                return;
            }

            if (device.Modules.Count == 0)
            {
                return;
            }

            // The flag is set before Start, so a second call made during the read returns at the
            // first check.
            device.ProfiEnergyData.IsReading = true;
            var stateMachine = this.stateFactory.CreatePeReadingContext(readMeasurementData);
            stateMachine.Start(device);

            // A zero or negative timeout means the machine is never cancelled from here.
            if (timeoutInMs > 0)
            {
                var cts = new CancellationTokenSource(timeoutInMs);
                // The token fires once, timeoutInMs after this call (10000 ms by default), and
                // cancels the machine even if the read has already ended.
                cts.Token.Register(() =>
                {
                    stateMachine.Cancel();
                    cts.Dispose();
                });
            }
        }
    }
}
