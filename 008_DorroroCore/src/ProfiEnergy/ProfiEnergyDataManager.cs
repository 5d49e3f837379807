namespace Dorroro.Core.ProfiEnergy
{
    using System;
    using Dorroro.Common.Interfaces;
    using Dorroro.Core.ProfiEnergy.Interfaces;
    using Dorroro.Domain;
    using Velteza.Common.Base;

    /// <summary>
    /// Reads the PROFIenergy data of devices and sends them the pause and sleep commands.
    /// </summary>
    internal class ProfiEnergyDataManager : IProfiEnergyDataManager
    {
        private readonly IProfiEnergyDataReaderManager dataReaderManager;
        private readonly IReadPeDataPhaseFactory phaseFactory;

        public ProfiEnergyDataManager(IReadPeDataStateFactory stateFactory, IReadPeDataPhaseFactory phaseFactory)
        {
            this.dataReaderManager = new ProfiEnergyDataReaderManager(stateFactory);
            this.phaseFactory = phaseFactory ?? throw new ArgumentNullException(nameof(phaseFactory));
        }

        /// <inheritdoc/>
        public void ReadData(IDevice device, bool readMeasurementData = true, int timeoutInMs = 10000)
        {
            this.dataReaderManager.ReadData(device, readMeasurementData, timeoutInMs);
        }

        /// <inheritdoc/>
        public void SetReadyForOperate(IDevice device)
        {
            this.phaseFactory.EndPausePhase().Progress(Result.Ok(), device);
        }

        /// <inheritdoc/>
        public void SetEnergySavingMode(IDevice device, uint pauseTime)
        {
            this.phaseFactory.StartPausePhase(pauseTime).Progress(Result.Ok(), device);
        }

        /// <inheritdoc/>
        public void SetToSleep(IDevice device)
        {
            this.phaseFactory.GoToSleepModePhase().Progress(Result.Ok(), device);
        }
    }
}
