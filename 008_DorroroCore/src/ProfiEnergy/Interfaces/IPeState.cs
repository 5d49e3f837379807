using Dorroro.Core.ProfiEnergy.Domain;

namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    /// <summary>
    /// PE state interface.
    /// </summary>
    internal interface IPeState
    {
        #region Properties

        /// <summary>
        /// Gets or sets pe context.
        /// </summary>
        PeContext Context { get; set; }

        /// <summary>
        /// Gets a value of state cancelation.
        /// </summary>
        bool IsCancelled { get; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Enters <see cref="PeState"/> with <see cref="PeContext"/>.
        /// </summary>
        /// <param name="peContext">
        /// Profi Energy context.
        /// </param>
        void EnterState(PeContext peContext);

        /// <summary>
        /// Cancel PE state.
        /// </summary>
        /// <param name="peContext">
        /// Profi Energy context.
        /// </param>
        void Cancel(PeContext peContext);

        #endregion
    }
}
