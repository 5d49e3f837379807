using Dorroro.Domain;
using Dorroro.Domain.IoTestApi;
using Velteza.Common.Base;
using System.Collections.Generic;
using System;

namespace Dorroro.Common.Interfaces
{
    /// <summary>
    /// Handles handles every logic about using the IO-Test api.
    /// </summary>
    public interface IIoTestApiManager
    {
        /// <summary>
        /// Gets called when the IO-Test is started.
        /// </summary>
        event EventHandler IoTestStartFinished;

        /// <summary>
        /// Checks wether an IoTest is possible with the given station.
        /// </summary>
        /// <param name="device">the station to check for.</param>
        /// <returns>The check result.</returns>
        Result IsStationIoTestPossible(IDevice device);

        /// <summary>
        /// Checks wether the given station is running and an IoTest can be started.
        /// </summary>
        /// <param name="device">the station to check for.</param>
        /// <returns>The check result.</returns>
        Result IsStationIoTestReady(IDevice device); 
        
        /// <summary>
        /// Initializes​ IO-Test​ internals.
        /// </summary>
        /// <param name="device">The station device instance to initialize.</param>
        /// <param name="onInitializeSuccess">Action to execute when the Initialize was successful.</param>
        /// <returns>The result of the intialization.</returns>
        Result Initialize(IDevice device, Action onInitializeSuccess);

        /// <summary>
        /// Sets IO-Test​ parameters in XML string.
        /// </summary>
        /// <param name="xmlParameters">The XML string.</param>
        /// <returns>The result of the set call.</returns>
        Result SetParameters(string xmlParameters);

        /// <summary>
        /// Sets IO-Test parameters by reading XML file.
        /// </summary>
        /// <param name="xmlParametersFilePath">The XML file path.</param>
        /// <returns>The result of the set call.</returns>
        Result SetParametersFilePath(string xmlParametersFilePath);

        /// <summary>
        /// Gets one module’s channel value.
        /// </summary>
        /// <param name="module">The IoTest module.</param>
        /// <param name="channelId">The ChannelId.</param>
        /// <returns>The result of the getChannel call.</returns>
        Result<IoTestApiChannel> GetChannel(IModule module, int channelId);

        /// <summary>
        /// Gets all module’s channels values.
        /// </summary>
        /// <param name="module">The IoTest module.</param>
        /// <returns>The result of the getChannels call.</returns>
        Result<IList<IoTestApiChannel>> GetChannels(IModule module);

        /// <summary>
        /// Sets one module’s channel value.
        /// </summary>
        /// <param name="module">The IoTest module.</param>
        /// <param name="channelId">The ChannelId.</param>
        /// <param name="value">The value.</param>
        /// <returns>The result of the setChannel call.</returns>
        Result SetChannel(IModule module, int channelId, string value);

        /// <summary>
        /// Starts IO-Test.
        /// </summary>
        void StartIoTest();

        /// <summary>
        /// Stops IO-Test.
        /// </summary>
        void StopIoTest();

        /// <summary>
        /// Gets IO-Test status (returns true if test is running, otherwise false).
        /// </summary>
        /// <returns>The report, wether the IoTest is running.</returns>
        Result IsIoTestRunning();

        /// <summary>
        /// Gets all diagnostics.
        /// </summary>
        /// <returns>The result of getting all diagnostics.</returns>
        Result<IList<IoTestApiDiagnostics>> GetDiagnostics();

        /// <summary>
        /// Gets all module diagnostics for a module.
        /// </summary>
        /// <param name="module">The module to get the diagnostics for.</param>
        /// <returns>The result with the module diagnostics.</returns>
        Result<IList<IoTestApiDiagnostics>> GetModuleDiagnostics(IModule module);

        /// <summary>
        /// Gets a list of all IoTestApi stations of a device topology.
        /// </summary>
        /// <param name="stations">The list of Station devices of the topology.</param>
        /// <param name="allStations">The list of all devices of the topology.</param>
        /// <returns>List of all IoTestApi station, or an empty list.</returns>
        IList<IoTestApiStation> GetIoTestApiStations(IList<IDevice> stations, IList<IDevice> allStations);

        /// <summary>
        /// Gets a list of all IoTestApi modules from a station, which are going to be used for a IoTest.
        /// </summary>
        /// <param name="modules">The list modules to get the Iot test modules from.</param>
        /// <returns>List of all IoTestApi modules, or an empty list..</returns>
        IList<IoTestApiModule> GetIoTestApiModules(IList<IModule> modules);
    }
}
