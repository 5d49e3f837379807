namespace Dorroro.Common.Interfaces
{
    using System;
    using Dorroro.Domain;

    /// <summary>
    /// Renders a topology to picture files in the background; PrintFinished reports the files.
    /// </summary>
    public interface IWpfPrintManager
    {
        event EventHandler<IWpfPrintFinishedArgs> PrintFinished;

        /// <summary>
        /// Starts rendering the topology into the directory under the given name.
        /// </summary>
        void PrintProjectTopology(Topology topology, string directory, string name, bool printPng = true, bool printXps = true);
    }
}
