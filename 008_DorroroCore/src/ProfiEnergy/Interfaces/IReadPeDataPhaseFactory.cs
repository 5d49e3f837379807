namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    /// <summary>
    ///     Phase factory for reading pe data states factory
    /// </summary>
    internal interface IReadPeDataPhaseFactory
    {
        /// <summary>
        /// Creates start <see cref="PePausePhase"/>
        /// </summary>
        /// <param name="pauseTime">
        /// PE_PAUSE_TIME
        /// </param>
        /// <returns>
        /// New <see cref="PePausePhase"/> 
        /// </returns>
        IPePhase StartPausePhase(uint pauseTime);

        /// <summary>
        /// Creates end <see cref="PePausePhase"/>
        /// </summary>
        /// <returns>
        /// New <see cref="PePausePhase"/> 
        /// </returns>
        IPePhase EndPausePhase();

        /// <summary>
        /// Creates the phase that sends the device to sleep mode.
        /// </summary>
        /// <returns>
        /// New phase.
        /// </returns>
        IPePhase GoToSleepModePhase();
    }
}
