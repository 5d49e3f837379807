namespace Dorroro.Core.ProfiEnergy.Interfaces
{
    using Domain;

    /// <summary>
    ///  Reading pe data state factory
    /// </summary>
    internal interface IReadPeDataStateFactory
    {
        /// <summary>
        /// Creates <see cref="PeContext"/> for reading pe data.
        /// </summary>
        /// <param name="readMeasurementData">
        /// Flag if it starts from reading energy consumption
        /// </param>
        /// <returns>
        /// New <see cref="PeContext"/> 
        /// </returns>
        PeContext CreatePeReadingContext(bool readMeasurementData);


    }
}
