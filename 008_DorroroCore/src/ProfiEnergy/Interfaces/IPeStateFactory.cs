#region using

using Dorroro.Core.ProfiEnergy.States.Abstract;

#endregion

namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    /// <summary>
    ///     The PeState interface.
    /// </summary>
    internal interface IPeStateFactory
    {
        #region Public Methods and Operators

        /// <summary>
        /// Instantiates state
        /// </summary>
        T Create<T>() where T : PePlainStateBase;

        #endregion
    }
}
