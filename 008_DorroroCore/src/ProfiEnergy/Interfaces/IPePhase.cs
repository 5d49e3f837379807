#region using

using Dorroro.Domain;

using Velteza.Common.Base;

#endregion

namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    /// <summary>
    /// Represents phase of the reading, writing etc. algorithm.
    /// Each phase has some steps, which should be executed.
    /// </summary>
    public interface IPePhase
    {
        #region Public Properties

        /// <summary>
        /// Next phase instance. Null if this phase is the last one.
        /// </summary>
        IPePhase NextPhase { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Registers the next phase.
        /// </summary>
        /// <param name="nextPhase">
        /// The next phase.
        /// </param>
        /// <returns>
        /// The next phase, inserted or the ones already registered.
        /// </returns>
        IPePhase RegisterNextPhase(IPePhase nextPhase);

        /// <summary>
        /// Processes this phase of an algorithm.
        /// </summary>
        /// <param name="result">
        /// Result of the request.
        /// </param>
        /// <param name="device">
        /// The device.
        /// </param>
        void Progress(Result result, IDevice device);

        #endregion
    }
}
